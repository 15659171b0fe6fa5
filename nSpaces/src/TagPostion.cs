namespace nSpaces
{
    /// <summary>
    /// Where a space's label is drawn on the desktop; None (1000) is the Tag default and means it
    /// is not shown.
    /// </summary>
    public enum TagPostion
    {
        TopLeft = 0,
        TopRight = 1,
        Center = 2,
        BottomLeft = 3,
        BottomRight = 4,
        None = 1000
    }
}
