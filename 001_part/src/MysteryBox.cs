/*
 * Plain data record whose public fields Unity can serialize, including a nested contents list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class MysteryBox
{
    public int id;
    public string name;
    public bool active;
    public int type;
    public int rarity;
    public int rolls;
    public List<MysteryBoxContents> contents;
}
