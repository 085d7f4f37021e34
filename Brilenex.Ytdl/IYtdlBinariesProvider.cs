/*
 * Resolves the full and temporary paths of each ytdl variant's binary, plus the msvcr100 DLL path.
 */
namespace Brilenex.Ytdl
{
    public interface IYtdlBinariesProvider
    {
        string GetFullPath(YtdlType ytdlType);

        string GetFullTempPath(YtdlType ytdlType);

        string GetMsvcr100DllPath();
    }
}
