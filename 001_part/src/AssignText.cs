/*
 * On start, replaces the text of this object's TextMesh, if it has one, with the Language entry
 * looked up by the group and text fields.
 */
using UnityEngine;

#pragma warning disable 0108
#pragma warning disable 0219
#pragma warning disable 0618

[System.Serializable]

public class AssignText : MonoBehaviour
{
  public string group;
  public string text;
  
  public virtual void Start ( ) 
  {
    TextMesh textMesh = ((TextMesh)(gameObject)
    .GetComponent(typeof(TextMesh)));
    if ((textMesh))
    {
      textMesh.text = Language.getText(group, text);
    }
  }
  
  public virtual void Main ( ) 
  {
  }
}
