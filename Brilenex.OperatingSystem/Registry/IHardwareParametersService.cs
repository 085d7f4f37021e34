using System.Collections.Generic;

namespace Brilenex.OperatingSystem.Registry
{
    /// <summary>
    /// Reads hardware description properties by WMI class name (e.g. Win32_BIOS).
    /// </summary>
    public interface IHardwareParametersService
    {
        /// <summary>
        /// One value per name in <paramref name="propertyNames"/>, in the same order; empty text
        /// where a property has no value.
        /// </summary>
        IEnumerable<string> GetHardwareParameters(string wmiClassName, string[] propertyNames);
    }
}
