using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The fixed-size text screen of the old console: rows lines of columns characters, longer lines
/// wrapped, the oldest scrolled off the top, and the input line drawn under them.
/// </summary>
public class ConsolePixelBuffer : MonoBehaviour
{
    public int columns = 40;
    public int rows = 16;
    public TextMesh screen;

    private List<string> lines = new List<string>();
    private string inputLine = string.Empty;

    void Awake()
    {
        if (screen == null)
            screen = GetComponent<TextMesh>();
        redraw();
    }

    public void pushLine(string line)
    {
        if (line == null)
            line = string.Empty;

        do
        {
            int length = Mathf.Min(columns, line.Length);
            lines.Add(line.Substring(0, length));
            line = line.Substring(length);
        } while (line.Length > 0);

        // One row stays free for the input line.
        while (lines.Count > rows - 1)
            lines.RemoveAt(0);

        redraw();
    }

    public void clearLines()
    {
        lines.Clear();
        redraw();
    }

    public void setInputLine(string line)
    {
        inputLine = line;
        redraw();
    }

    void redraw()
    {
        if (screen == null)
            return;

        List<string> shown = new List<string>(lines);
        shown.Add(inputLine);
        screen.text = string.Join("\n", shown.ToArray());
    }
}
