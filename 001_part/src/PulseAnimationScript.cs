/*
 * Only holds a public pulseValue; it has no behaviour of its own.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
[Serializable]
public partial class PulseAnimationScript : MonoBehaviour
{
    public float pulseValue;
    public virtual void Main()
    {
    }
}
