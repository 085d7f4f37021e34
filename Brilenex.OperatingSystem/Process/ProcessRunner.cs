using System.Diagnostics;

namespace Brilenex.OperatingSystem.Process
{
    /// <summary>
    /// <see cref="IProcessRunner"/> over <see cref="System.Diagnostics.Process.Start(ProcessStartInfo)"/>.
    /// </summary>
    public class ProcessRunner : IProcessRunner
    {
        /// <inheritdoc />
        public System.Diagnostics.Process Start(ProcessStartInfo startInfo)
        {
            // Exceptions from the start, such as Win32Exception for a file that cannot be found,
            // reach the caller unwrapped.
            return System.Diagnostics.Process.Start(startInfo);
        }
    }
}
