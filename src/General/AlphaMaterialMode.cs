namespace TriLibCore.General
{
    /// <summary>
    /// How materials with alpha are handled.
    /// </summary>
    public enum AlphaMaterialMode
    {
        None,
        Cutout,
        Transparent,
        CutoutAndTransparent
    }
}
