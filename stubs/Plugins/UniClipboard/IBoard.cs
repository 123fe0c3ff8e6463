// Stand-in for UniClipboard's IBoard interface, which the game's own boards (src/ClipBoard.cs) implement.
public interface IBoard
{
    void SetText(string str);
    string GetText();
}
