namespace Brilenex.Convert.Models
{
    /// <summary>
    /// Target format of a download. The names are stored as text (database, legacy JSON, file
    /// extensions, analytics), so they must keep their spelling; text that does not parse becomes
    /// the first member, Unknown.
    /// </summary>
    public enum ConversionFormat
    {
        Unknown,
        M4A,
        Mp3,
        Mp4,
        Mkv,
        Mpeg,
        Webm
    }
}
