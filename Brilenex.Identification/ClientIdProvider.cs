/*
 * Supplies a per-user client identifier that stays the same across calls. The first request reads
 * it from the current user's registry settings. If none is stored, it generates one and writes it
 * back. A generated value is a hash of BIOS, baseboard and processor parameters, so the same
 * hardware yields the same id. When any group is blank, or a serial looks like a placeholder, a
 * random GUID is used instead.
 */
namespace Brilenex.Identification
{
    using System;
    using System.Linq;
    using Brilenex.Common;
    using Brilenex.Framework;
    using Brilenex.OperatingSystem.Registry;

    public class ClientIdProvider : IClientIdProvider
    {
        /// <summary>
        /// Registry key under the current user's SOFTWARE branch named after the application; the
        /// id is kept in its "Guid" value.
        /// </summary>
        private static readonly string RegistrySettingsKey = RegistryRootTokens.HKEY_CURRENT_USER + @"\SOFTWARE\" + ConfigurationTokens.ApplicationName;
        private readonly IHardwareParametersService _hardwareParametersService;
        /// <summary>
        /// Uses the default Lazy mode, so the factory runs once per instance and an exception it
        /// throws is cached and rethrown on every later access.
        /// </summary>
        private readonly Lazy<string> _clientId;

        public ClientIdProvider(
            IRegistryProvider registryProvider,
            IHardwareParametersService hardwareParametersService)
        {
            _hardwareParametersService = hardwareParametersService;
            _clientId = new Lazy<string>(() =>
            {
                var tryGetClientId = registryProvider.TryGetValue(RegistrySettingsKey, "Guid");
                // A stored value that is empty or whitespace counts as missing and gets
                // overwritten with a new id.
                if (tryGetClientId.IsFound && !tryGetClientId.Value.IsNullOrWhiteSpace())
                {
                    return tryGetClientId.Value;
                }

                var clientId = GetGuid();
                var trySetClientId = registryProvider.TrySetValue(RegistrySettingsKey, "Guid", clientId);

                // A new id is only returned once it has been saved; a failed write throws here
                // instead.
                if (trySetClientId.IsFaulted)
                {
                    throw trySetClientId.Exception;
                }

                return clientId;
            });
        }

        public string GetClientId()
        {
            return _clientId.Value;
        }

        private string GetGuid()
        {
            var userHardwareInfo = GetUserHardwareInfoString();
            if (userHardwareInfo.IsNullOrWhiteSpace())
            {
                // This random fallback differs on every generation, so it survives only through
                // the registry write.
                return Guid.NewGuid().ToString();
            }

            // Hashing the concatenated hardware strings makes the id reproducible on the same
            // machine even if the registry value is lost.
            return new Guid(CryptoHelper.GetMD5Hash(userHardwareInfo)).ToString();
        }

        private string GetUserHardwareInfoString()
        {
            // Groups are queried in order, and the method stops at the first blank one, so later
            // queries are skipped.
            var bios = _hardwareParametersService.GetHardwareParameters("Win32_BIOS", new[] { "Manufacturer", "SMBIOSBIOSVersion", "IdentificationCode", "SerialNumber", "ReleaseDate", "Version" });
            var biosString = string.Join(string.Empty, bios);
            if (biosString.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }

            var baseBoard = _hardwareParametersService.GetHardwareParameters("Win32_BaseBoard", new[] { "Model", "Manufacturer", "Product", "SerialNumber" });
            var baseBoardString = string.Join(string.Empty, baseBoard);

            if (baseBoardString.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }

            var processor = _hardwareParametersService.GetHardwareParameters("Win32_Processor", new[] { "UniqueId", "ProcessorId", "Name", "Manufacturer" });
            var processorString = string.Join(string.Empty, processor);

            if (processorString.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }

            // Position 3 is SerialNumber in the baseboard property list and position 1 is
            // ProcessorId in the processor list.
            var isSerialParameterDefault = IsSerialParameterDefault(baseBoard.ToArray(), 3) || IsSerialParameterDefault(processor.ToArray(), 1);
            if (isSerialParameterDefault)
            {
                return string.Empty;
            }

            return biosString + baseBoardString + processorString;
        }

        /// <summary>
        /// Returns true when the value at the given position is absent, blank, or one of the known
        /// placeholder texts (compared case-insensitively).
        /// </summary>
        private bool IsSerialParameterDefault(string[] parameters, int serialParameterPosition)
        {
            if (parameters.Length == 0)
            {
                return true;
            }
            if (serialParameterPosition >= parameters.Length)
            {
                return true;
            }
            if (parameters[serialParameterPosition].IsNullOrWhiteSpace())
            {
                return true;
            }
            if (parameters[serialParameterPosition].IsMatchingIgnoreCase("To be filled by O.E.M."))
            {
                return true;
            }
            if (parameters[serialParameterPosition].IsMatchingIgnoreCase("Default string"))
            {
                return true;
            }
            if (parameters[serialParameterPosition].IsMatchingIgnoreCase("Unknown"))
            {
                return true;
            }

            return false;
        }
    }
}
