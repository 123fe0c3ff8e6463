// Stand-in for the debug toast plug-in: logs each message and keeps it until ClearMessages.
using System.Collections.Generic;
using UnityEngine;

public class Toast
{
    static readonly Toast instance = new Toast();
    public readonly List<string> messages = new List<string>();

    public static Toast SharedInstance() { return instance; }

    public void PopupMessage(string message, Color? color = null)
    {
        messages.Add(message);
        Debug.Log("Toast: " + message);
    }

    public void ClearMessages() { messages.Clear(); }
}
