/*
 * Serializable pair of a message string and its destination string.
 */
using UnityEngine;

[System.Serializable]
public class Message
{
    public string message;
    public string destination;

    public Message(string theMessage, string theDestination)
    {
        message = theMessage;
        destination = theDestination;
    }
}
