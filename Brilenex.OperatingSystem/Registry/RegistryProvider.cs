using System;
using System.Globalization;
using Brilenex.Framework;
using Microsoft.Win32;

namespace Brilenex.OperatingSystem.Registry
{
    /// <summary>
    /// <see cref="IRegistryProvider"/> over <see cref="Microsoft.Win32.Registry"/>.
    /// </summary>
    public class RegistryProvider : IRegistryProvider
    {
        /// <inheritdoc />
        public TryGetResult<string> TryGetValue(string keyName, string valueName)
        {
            // Goes through the generic overload, so a DWord comes back converted to text, while a
            // MultiString array cannot convert and reads as not found.
            return TryGetValue<string>(keyName, valueName);
        }

        /// <inheritdoc />
        public TryGetResult<T> TryGetValue<T>(string keyName, string valueName)
        {
            try
            {
                // With null as the default, a missing key and a missing value both give null here.
                // An unknown root throws and ends as not found.
                var value = Microsoft.Win32.Registry.GetValue(keyName, valueName, null);

                if (value == null)
                {
                    return TryGetResult.NotFound<T>();
                }

                if (value is T typedValue)
                {
                    return TryGetResult.Found(typedValue);
                }

                // The invariant culture keeps text such as "1.5" converting the same under every
                // user locale.
                return TryGetResult.Found((T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                return TryGetResult.NotFound<T>();
            }
        }

        /// <inheritdoc />
        public TryResult TrySetValue(string keyName, string valueName, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown)
        {
            try
            {
                if (valueKind == RegistryValueKind.Unknown)
                {
                    // Without an explicit kind, Registry.SetValue picks one from the value's type,
                    // e.g. int as DWord and string as String.
                    Microsoft.Win32.Registry.SetValue(keyName, valueName, value);
                }
                else
                {
                    Microsoft.Win32.Registry.SetValue(keyName, valueName, value, valueKind);
                }

                return TryResult.Success;
            }
            catch (Exception ex)
            {
                return new TryResult(ex);
            }
        }

        /// <inheritdoc />
        public TryResult TryDeleteValue(string keyName, string valueName, bool throwOnMissingValue)
        {
            try
            {
                using (var key = OpenKey(keyName))
                {
                    if (key == null)
                    {
                        return throwOnMissingValue
                            ? new TryResult(new ArgumentException("Registry key not found: " + keyName, nameof(keyName)))
                            : TryResult.Success;
                    }

                    // With throwOnMissingValue true, a missing value makes DeleteValue throw
                    // ArgumentException, which the catch returns as a failed result.
                    key.DeleteValue(valueName, throwOnMissingValue);
                }

                return TryResult.Success;
            }
            catch (Exception ex)
            {
                return new TryResult(ex);
            }
        }

        /// <summary>
        /// Accepts only HKEY_CURRENT_USER paths and returns null for a missing subkey. It is opened
        /// writable because DeleteValue needs write access.
        /// </summary>
        private static RegistryKey OpenKey(string keyName)
        {
            var separator = keyName.IndexOf('\\');
            var rootName = separator < 0 ? keyName : keyName.Substring(0, separator);
            var subKeyName = separator < 0 ? string.Empty : keyName.Substring(separator + 1);

            if (!string.Equals(rootName, RegistryRootTokens.HKEY_CURRENT_USER, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Unsupported registry root: " + rootName, nameof(keyName));
            }

            return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(subKeyName, true);
        }
    }
}
