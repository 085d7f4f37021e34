/*
 * Declares one parameterless method that returns a CultureInfo to callers.
 */
using System.Globalization;

namespace Brilenex.Logic.Localization
{
    public interface ICurrentUICultureProvider
    {
        CultureInfo Get();
    }
}
