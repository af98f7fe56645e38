/// <summary>
/// The six highlight styles for a row; Normal is the default value.
/// </summary>
public enum RowHighlightType
{
    Normal,
    OldPersonalBest,
    NewPersonalBest,
    CurrentRunSlower,
    Guest,
    PersonalBest,
}
