namespace BelbeVia.Controls
{
    /// <summary>
    /// Font Awesome glyphs used as FontImageSource glyphs.
    /// </summary>
    public static class CMIcons
    {
        public const string Search = "\uf002";
    }
}
