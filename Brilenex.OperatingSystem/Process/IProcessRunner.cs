using System.Diagnostics;

namespace Brilenex.OperatingSystem.Process
{
    /// <summary>
    /// Starts programs, documents and URLs.
    /// </summary>
    public interface IProcessRunner
    {
        /// <summary>
        /// Starts what <paramref name="startInfo"/> names; null when no new process was started
        /// (e.g. a document handed to a running program).
        /// </summary>
        System.Diagnostics.Process Start(ProcessStartInfo startInfo);
    }
}
