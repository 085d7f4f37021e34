// Stand-in for WMI (System.Management), which this platform does not have: answers the WMI
// classes and properties that ClientIdProvider asks for from Linux's DMI files
// (/sys/class/dmi/id), the SMBIOS processor entry and /proc/cpuinfo where readable; every other
// property, or one that cannot be read, is empty text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brilenex.OperatingSystem.Registry;

namespace StandIn.Wmi
{
    /// <summary>
    /// <see cref="IHardwareParametersService"/> for Win32_BIOS, Win32_BaseBoard and
    /// Win32_Processor, read from Linux's firmware tables.
    /// </summary>
    public class HardwareParametersService : IHardwareParametersService
    {
        private const string DmiFolder = "/sys/class/dmi/id";
        private const string ProcessorEntryFile = "/sys/firmware/dmi/entries/4-0/raw";
        private const string CpuInfoFile = "/proc/cpuinfo";

        private static readonly Dictionary<string, Func<string>> Properties = new Dictionary<string, Func<string>>(StringComparer.OrdinalIgnoreCase)
        {
            ["Win32_BIOS.Manufacturer"] = () => ReadDmi("bios_vendor"),
            ["Win32_BIOS.SMBIOSBIOSVersion"] = () => ReadDmi("bios_version"),
            ["Win32_BIOS.SerialNumber"] = () => ReadDmi("product_serial"),
            ["Win32_BIOS.ReleaseDate"] = () => ReadDmi("bios_date"),
            ["Win32_BaseBoard.Manufacturer"] = () => ReadDmi("board_vendor"),
            ["Win32_BaseBoard.Product"] = () => ReadDmi("board_name"),
            ["Win32_BaseBoard.SerialNumber"] = () => ReadDmi("board_serial"),
            ["Win32_Processor.ProcessorId"] = ReadProcessorId,
            ["Win32_Processor.Name"] = () => ReadCpuInfo("model name"),
            ["Win32_Processor.Manufacturer"] = () => ReadCpuInfo("vendor_id"),
        };

        /// <inheritdoc />
        public IEnumerable<string> GetHardwareParameters(string wmiClassName, string[] propertyNames)
        {
            return propertyNames
                .Select(name => Properties.TryGetValue(wmiClassName + "." + name, out var read) ? read() : string.Empty)
                .ToArray();
        }

        private static string ReadDmi(string fileName)
        {
            try
            {
                return File.ReadAllText(Path.Combine(DmiFolder, fileName)).Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// WMI's ProcessorId is the SMBIOS processor ID (bytes 8-15 of the type 4 entry) printed as
        /// the high double word, then the low one, in upper-case hex.
        /// </summary>
        private static string ReadProcessorId()
        {
            try
            {
                var entry = File.ReadAllBytes(ProcessorEntryFile);
                if (entry.Length < 16)
                {
                    return string.Empty;
                }

                return BitConverter.ToUInt32(entry, 12).ToString("X8") + BitConverter.ToUInt32(entry, 8).ToString("X8");
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ReadCpuInfo(string field)
        {
            try
            {
                var line = File.ReadLines(CpuInfoFile)
                    .FirstOrDefault(l => l.StartsWith(field, StringComparison.Ordinal) && l.IndexOf(':') > 0);
                return line == null ? string.Empty : line.Substring(line.IndexOf(':') + 1).Trim();
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
