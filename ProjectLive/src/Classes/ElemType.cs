namespace Project_Live.Classes
{
    /// <summary>
    /// The kinds of element an overlay can hold.
    /// </summary>
    public enum ElemType
    {
        Text,
        Image,
        BrowserSource,
        LandingRate,
        Media,
        ProgressBar
    }

    /// <summary>
    /// Every property an element can carry; elementHelper says which element types have which.
    /// </summary>
    public enum PropertyType
    {
        Size,
        Opacity,
        Position,
        Rotation,
        Scale,
        Margin,
        Alignment,
        IsFixedPosition,
        FontFamily,
        FontSize,
        ForeColor,
        TextAlignment,
        TextOutlineThickness,
        TextOutlineColor,
        IsCustomText,
        FlightDataSource,
        TextPath,
        Text,
        BrowserUri,
        Path,
        Loop,
        BackgroundImage,
        VisibleDuration,
        TopText,
        TopTextTopMargin,
        TopTextFontFamily,
        TopTextFontSize,
        TopTextFontColor,
        LandingRateText,
        LandingRateTopMargin,
        LandingRateFontFamily,
        LandingRateFontSize,
        LandingRateFontColor,
        BarColor,
        BackgroundColor
    }
}
