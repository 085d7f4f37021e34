using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Brilenex.MediaSources.YouTube.Extensions
{
    /// <summary>
    /// Recursive searches over Json.NET token trees.
    /// </summary>
    public static class JsonExtensions
    {
        /// <summary>
        /// A null container gives an empty list instead of throwing.
        /// </summary>
        public static IReadOnlyCollection<JToken> GetAllTokensWithName(this JToken containerToken, string name)
        {
            return containerToken == null
                ? new List<JToken>()
                : GetAllTokensWithNameInternal(containerToken, name);
        }

        /// <summary>
        /// Depth-first search that returns matches in document order. A match's own value is also
        /// searched, so nested properties with the same name are all returned. Primitive values end
        /// the recursion.
        /// </summary>
        private static IReadOnlyCollection<JToken> GetAllTokensWithNameInternal(JToken containerToken, string name)
        {
            var result = new List<JToken>();
            if (containerToken.Type == JTokenType.Object)
            {
                foreach (var child in containerToken.Children<JProperty>())
                {
                    if (child.Name == name) { result.Add(child.Value); }
                    result.AddRange(GetAllTokensWithNameInternal(child.Value, name));
                }
            }
            else if (containerToken.Type == JTokenType.Array)
            {
                foreach (var child in containerToken.Children())
                {
                    // Arrays have no names of their own, so only their elements are searched.
                    result.AddRange(GetAllTokensWithNameInternal(child, name));
                }
            }

            return result;
        }
    }
}
