using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A line of the HUD chat: the line object, the sender and message texts, who sent it and its
/// kind.
/// </summary>
public class ChatMessage
{
	public GameObject messageObject;

	public Text sender;

	public Text message;

	public int senderID;

	public ChatMessageType type;
}
