// Stand-in for the native WebView plug-in component: keeps the URL, margins, visibility, scripts run and page-command handlers; no page is shown.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebView : MonoBehaviour
{
    /// <summary>Handlers for commands a page sends, by command name.</summary>
    public Dictionary<string, Action<Hashtable>> mHandlers = new Dictionary<string, Action<Hashtable>>();
    public string url;
    public bool visible;
    public int marginLeft, marginTop, marginRight, marginBottom;
    public readonly List<string> evaluatedScripts = new List<string>();

    public void SetMargins(int left, int top, int right, int bottom)
    {
        marginLeft = left; marginTop = top; marginRight = right; marginBottom = bottom;
    }
    public void LoadURL(string url) { this.url = url; }
    public void SetVisibility(bool visibility) { visible = visibility; }
    public void EvaluateJS(string js) { evaluatedScripts.Add(js); }
    public void AddHandler(string command, Action<Hashtable> handler) { mHandlers[command] = handler; }
}
