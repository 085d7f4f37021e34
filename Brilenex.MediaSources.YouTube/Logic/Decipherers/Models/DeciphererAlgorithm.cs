using Brilenex.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers.Models
{
    /// <summary>
    /// A cached set of unscrambling scripts keyed by LatestHash. The parameterless constructor is
    /// for JSON deserialisation.
    /// </summary>
    [JsonObject]
    [ExcludeFromCodeCoverage]
    public class DeciphererAlgorithm
    {
        [JsonConstructor]
        public DeciphererAlgorithm()
        {
        }

        public DeciphererAlgorithm(string latestHash, IEnumerable<string> scriptCollection, DateTime checkDateTime)
        {
            LatestHash = latestHash;
            // The collection is copied, so later changes to the caller's sequence do not affect
            // this instance.
            Scripts = scriptCollection.ToList();
            CheckDateTime = checkDateTime;
        }

        /// <summary>
        /// Marks the entry as user-added. Its key is the MD5 of the script, because no server hash
        /// exists for it.
        /// </summary>
        public DeciphererAlgorithm(string script, DateTime checkDateTime)
        {
            LatestHash = script.GetMD5Hash();
            Scripts = new List<string> { script };
            IsUserAdded = true;
            CheckDateTime = checkDateTime;
        }

        public string LatestHash { get; set; }

        public IReadOnlyCollection<string> Scripts { get; set; }

        public bool IsUserAdded { get; set; }

        public DateTime CheckDateTime { get; set; }
    }
}
