using Brilenex.Framework;
using Microsoft.Win32;

namespace Brilenex.OperatingSystem.Registry
{
    /// <summary>
    /// Reads and writes registry values by full key path, e.g. <c>HKEY_CURRENT_USER\SOFTWARE\Name</c>.
    /// </summary>
    public interface IRegistryProvider
    {
        /// <summary>
        /// The value as text; not found when the key or value is missing or cannot be read.
        /// </summary>
        TryGetResult<string> TryGetValue(string keyName, string valueName);

        /// <summary>
        /// The value as <typeparamref name="T"/> (e.g. a QWord as long); not found when the key or
        /// value is missing or does not convert.
        /// </summary>
        TryGetResult<T> TryGetValue<T>(string keyName, string valueName);

        /// <summary>
        /// Writes the value, creating the key if missing. With <see cref="RegistryValueKind.Unknown"/>
        /// the kind follows the value's type as in <see cref="Microsoft.Win32.Registry.SetValue(string, string, object)"/>.
        /// </summary>
        TryResult TrySetValue(string keyName, string valueName, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown);

        /// <summary>
        /// Deletes the value; a missing key or value fails only when <paramref name="throwOnMissingValue"/> is true.
        /// </summary>
        TryResult TryDeleteValue(string keyName, string valueName, bool throwOnMissingValue);
    }
}
