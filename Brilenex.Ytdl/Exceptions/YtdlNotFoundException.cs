/*
 * Signals a missing ytdl binary by path; derives from Exception, so catching YtdlException misses
 * it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.Ytdl.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class YtdlNotFoundException : Exception
    {
        public YtdlNotFoundException(string fullPath)
            : base($"Ytdl binaries is missing: '{fullPath}'")
        {
        }
    }
}
