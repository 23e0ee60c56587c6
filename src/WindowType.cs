/// <summary>
/// Kinds of window; App is the only one.
/// </summary>
public enum WindowType
{
    App
}
