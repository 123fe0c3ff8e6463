/*
 * Two IBoard clipboard backends: one reads and writes Unity's system copy buffer directly, and the
 * other forwards both calls to static setText and getText methods of a Java class through
 * AndroidJavaClass.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
internal class EditorBoard : IBoard
{
    public void SetText(string str)
    {
        GUIUtility.systemCopyBuffer = str;
    }
    public string GetText()
    {
        return GUIUtility.systemCopyBuffer;
    }
}
internal class AndroidBoard : IBoard
{
    private AndroidJavaClass cb = new AndroidJavaClass("jp.ne.donuts.uniclipboard.Clipboard");
    public void SetText(string str)
    {
		Debug.Log ("Set Text At AndroidBoard: " + str );
        this.cb.CallStatic("setText", new object[]
        {
            str
        });
    }
    public string GetText()
    {
        return this.cb.CallStatic<string>("getText", new object[0]);
    }
}
