// Stand-in for the native WebView plug-in component: keeps the page-command handlers; no page is shown.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebView : MonoBehaviour
{
    /// <summary>Handlers for commands a page sends, by command name.</summary>
    public Dictionary<string, Action<Hashtable>> mHandlers = new Dictionary<string, Action<Hashtable>>();

    public void SetMargins(int left, int top, int right, int bottom) { }
    public void LoadURL(string url) { }
    public void SetVisibility(bool visibility) { }
    public void EvaluateJS(string js) { }
    public void AddHandler(string command, Action<Hashtable> handler) { mHandlers[command] = handler; }
}
