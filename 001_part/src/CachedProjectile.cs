/*
 * Serializable holder of two twenty-slot transform arrays and one parent.
 */
using System;
using UnityEngine;

[Serializable]
public class CachedProjectile
{
    public Transform[] primary = new Transform[20];
    public Transform[] secondary = new Transform[20];
    public Transform parent;
}
