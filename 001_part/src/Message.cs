/*
 * Holds one chat line as a serializable record of sender id, name, timestamp, text and colour,
 * filled in by one of several constructors.
 */
using UnityEngine;

[System.Serializable]
public class Message
{
    public int sendID;
    public string name;
    /// <summary>
    /// The field initializer runs before any constructor body, so each constructor stamps the
    /// message with the time it was created.
    /// </summary>
    public string date = GameControllerScript.getDateTime();
    public string text;
    public Color color;

    /// <summary>
    /// Without a given colour, the message defaults to white. A sender of 0 marks a local line.
    /// </summary>
    public Message(string theName, string theText)
    {
        name = theName;
        text = theText;
        color = Color.white;
    }

    public Message(string theName, string theText, Color c)
    {
        name = theName;
        text = theText;
        color = c;
    }

    public Message(int id, string theName, string theText)
    {
        sendID = id;
        name = theName;
        text = theText;
        color = Color.white;
    }

    /// <summary>
    /// Only an id of -1 sets a name; other ids leave name null. Color is not assigned here, so it
    /// keeps its default of all-zero, transparent black.
    /// </summary>
    public Message(int id, string theText)
    {
        sendID = id;

        if (sendID == -1) name = "Admin";
        text = theText;
    }

    public Message(string theText) => name = theText;
}
