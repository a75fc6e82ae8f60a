// Range checks and display formatting called on numbers (x.INRANGE(a, b), score.ToFormattedString())
public static class NumberExtensions
{
    // inclusive at both ends
    public static bool INRANGE(this int value, int min, int max)
    {
        return value >= min && value <= max;
    }

    public static bool INRANGE(this float value, float min, float max)
    {
        return value >= min && value <= max;
    }

    public static string ToFormattedString(this int number)
    {
        return UIUtil.ToFormattedString(number);
    }
}
