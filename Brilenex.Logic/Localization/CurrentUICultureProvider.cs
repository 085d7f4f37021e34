/*
 * Returns the calling thread's current UI culture, read fresh on each call.
 */
using System.Globalization;

namespace Brilenex.Logic.Localization
{
    public class CurrentUICultureProvider : ICurrentUICultureProvider
    {
        public CultureInfo Get()
        {
            return CultureInfo.CurrentUICulture;
        }
    }
}
