namespace Brilenex.Logic.Workflow
{
    /// <summary>
    /// Provider of media info for new tasks; on shutdown it is stopped before the downloads.
    /// </summary>
    public interface ISourceMediaInfoProvider
    {
        void StopProvider();
    }
}
