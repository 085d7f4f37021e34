namespace Brilenex.Framework.Wpf
{
    /// <summary>
    /// Marker that makes the Brilenex.Framework.Wpf namespace exist; its callers import it but use nothing in it.
    /// </summary>
    internal static class WpfNamespace
    {
    }
}
