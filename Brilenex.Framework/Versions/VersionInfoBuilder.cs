using System.Globalization;

namespace Brilenex.Framework.Versions
{
    /// <summary>
    /// Reads dotted version text. Missing parts are 0, and each part is read up to its first non-digit
    /// (so "2023.03.04" gives 2023.3.4.0 and "1.2.3-beta" gives 1.2.3.0); null or empty text gives 0.0.0.0.
    /// </summary>
    public sealed class VersionInfoBuilder : IVersionInfoBuilder
    {
        /// <inheritdoc />
        public VersionInfo Build(string version)
        {
            var numbers = new int[4];
            var parts = (version ?? string.Empty).Split('.');
            for (var i = 0; i < parts.Length && i < numbers.Length; i++)
            {
                var part = parts[i];
                var length = 0;
                while (length < part.Length && char.IsDigit(part[length]))
                {
                    length++;
                }

                if (length > 0)
                {
                    int.TryParse(part.Substring(0, length), NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i]);
                }
            }

            return new VersionInfo(numbers[0], numbers[1], numbers[2], numbers[3]);
        }
    }
}
