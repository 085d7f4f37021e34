/*
 * Holds the command words minimize, show and close as shared read-only strings.
 */
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.Common
{
    [ExcludeFromCodeCoverage]
    public static class CommandTokens
    {
        public static readonly string Minimize = "minimize";

        public static readonly string Show = "show";

        public static readonly string Close = "close";
    }
}
