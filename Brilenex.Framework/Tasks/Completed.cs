using System.Threading.Tasks;

namespace Brilenex.Framework.Tasks
{
    /// <summary>
    /// Ready-made completed tasks.
    /// </summary>
    public static class Completed
    {
        /// <summary>
        /// A task that has already finished successfully.
        /// </summary>
        public static Task Task { get; } = System.Threading.Tasks.Task.FromResult(true);
    }
}
