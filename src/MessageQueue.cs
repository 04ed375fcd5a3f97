/*
 * A ScriptableObject holding outgoing messages. Add wraps the text and a destination label in a
 * Message and appends it, so messages stay in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "EvsaVan/MessageQueue")]
public class MessageQueue : ScriptableObject
{

    public List<Message> messages;

    public void Add(string message, string destination)
    {
        var messageEntry = new Message(message, destination);
        messages.Add(messageEntry);
    }


}
