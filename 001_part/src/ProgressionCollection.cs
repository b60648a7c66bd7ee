/*
 * Serializable record pairing a name with an integer item array.
 */
using System;
using UnityEngine;
using MiniJSON2;

[Serializable]
public class ProgressionCollection
{
    public String name;
    public int[] items = null;
    
    public ProgressionCollection(){}
}
