/// <summary>
/// Pairs a hint's index within its set with its text; ErrorHint, with index -1, is returned when a
/// lookup fails.
/// </summary>
public class Hint
{
    public int index;
    public string text;

    public Hint(int index, string text)
    {
        this.index = index;
        this.text = text;
    }

    public static Hint ErrorHint = new Hint(-1, "HINT DATA ERROR");
}
