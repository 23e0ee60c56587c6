public static class StringExtensions
{
    /// <summary>
    /// The first letter in upper case, the rest as it is.
    /// </summary>
    public static string UppercaseFirst(this string text)
    {
        return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
    }
}
