// Stand-in for the ex2D sprite plug-in: planes with a size and colour that Commit applies, sprites with a
// scale, sprite fonts whose text is laid out in fixed-size characters, nine-sliced borders and clipping areas.
// Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class exPlane : MonoBehaviour
{
    public float width = 1f;
    public float height = 1f;
    public Color color = Color.white;

    /// <summary>How many times Commit has applied the plane's settings.</summary>
    public int commits { get; private set; }

    public virtual void Commit() { commits++; }
}

public class exSprite : exPlane
{
    public Vector2 scale = Vector2.one;
}

public class exSpriteBorder : exPlane { }

public class exSpriteFont : exPlane
{
    /// <summary>The width and height of one character at scale 1.</summary>
    public const float CharWidth = 1f, LineHeight = 1f;

    public string text = "";
    public bool useMultiline;
    public Color topColor = Color.white;
    public Color botColor = Color.white;
    public Vector2 scale = Vector2.one;

    string[] Lines { get { return useMultiline ? text.Split('\n') : new[] { text.Replace("\n", "") }; } }

    /// <summary>The laid-out text's box in the font's space, from its top left corner.</summary>
    public Rect boundingRect
    {
        get
        {
            string[] lines = Lines;
            return new Rect(0f, 0f, lines.Max(l => l.Length) * CharWidth * scale.x, lines.Length * LineHeight * scale.y);
        }
    }

    /// <summary>The box of the character at index in the text; y grows downwards by line.</summary>
    public Rect GetCharRect(int index)
    {
        string before = text.Substring(0, Mathf.Clamp(index, 0, text.Length));
        int line = useMultiline ? before.Count(c => c == '\n') : 0;
        int column = before.Length - (useMultiline ? before.LastIndexOf('\n') + 1 : before.Count(c => c == '\n'));
        return new Rect(column * CharWidth * scale.x, line * LineHeight * scale.y, CharWidth * scale.x, LineHeight * scale.y);
    }
}

public class exClipping : exPlane
{
    public Vector2 offset;
    public readonly List<exPlane> planes = new List<exPlane>();

    public void AddPlane(exPlane plane)
    {
        if (!planes.Contains(plane)) planes.Add(plane);
    }
}
