using System;
using System.Collections.Generic;
using Brilenex.Framework;
using Brilenex.Identification;
using Brilenex.OperatingSystem.Registry;
using Microsoft.Win32;
using Xunit;

namespace OperatingSystem.Tests
{
    /// <summary>
    /// Runs against the real registry (Mono's file-backed store) under a sub key of its own, removed afterwards.
    /// </summary>
    public sealed class RegistryTests : IDisposable
    {
        /// <summary>
        /// A unique sub key per test instance keeps runs apart. Dispose removes it.
        /// </summary>
        private readonly string _subKey = @"SOFTWARE\OperatingSystemTests-" + Guid.NewGuid().ToString("N");
        private readonly RegistryProvider _registryProvider = new RegistryProvider();

        /// <summary>
        /// The same sub key is reached through the root token here and through Registry.CurrentUser
        /// in Dispose and in the value kind check.
        /// </summary>
        private string KeyName => RegistryRootTokens.HKEY_CURRENT_USER + @"\" + _subKey;

        public void Dispose()
        {
            // With false, a test that never wrote the key does not make Dispose throw.
            Registry.CurrentUser.DeleteSubKeyTree(_subKey, false);
        }

        [Fact]
        public void RegistryProvider_StoresAndReadsBackStringAndQWordValues()
        {
            // Fixed UTC ticks give an exact long to compare after the round trip.
            var ticks = new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;

            // Reading before any write must report not found, not a fault.
            Assert.False(_registryProvider.TryGetValue(KeyName, "Text").IsFound);
            Assert.False(_registryProvider.TryGetValue<long>(KeyName, "FirstRun").IsFound);

            Assert.False(_registryProvider.TrySetValue(KeyName, "Text", "12345").IsFaulted);
            // The QWord kind is requested explicitly. The check below confirms the value was
            // stored as a 64-bit number, not as a string.
            Assert.False(_registryProvider.TrySetValue(KeyName, "FirstRun", ticks, RegistryValueKind.QWord).IsFaulted);

            var text = _registryProvider.TryGetValue<string>(KeyName, "Text");
            var firstRun = _registryProvider.TryGetValue<long>(KeyName, "FirstRun");
            Assert.True(text.IsFound);
            Assert.Equal("12345", text.Value);
            Assert.True(firstRun.IsFound);
            Assert.Equal(ticks, firstRun.Value);
            Assert.Equal(RegistryValueKind.QWord, Registry.CurrentUser.OpenSubKey(_subKey).GetValueKind("FirstRun"));
        }

        [Fact]
        public void RegistryAppSettingsProvider_DeletesAValueAndIgnoresAMissingOne()
        {
            var appSettings = new RegistryAppSettingsProvider(_registryProvider);
            // The app settings provider writes outside the test's sub key. A unique value name and
            // the finally block keep other values untouched.
            var valueName = "OperatingSystemTests-" + Guid.NewGuid().ToString("N");
            try
            {
                appSettings.TrySetValue(valueName, "1");
                Assert.True(appSettings.TryGetValue(valueName).IsFound);

                Assert.False(appSettings.TryDeleteKey(valueName, false).IsFaulted);
                Assert.False(appSettings.TryGetValue(valueName).IsFound);
                // Deleting a value that is already gone succeeds when throwOnMissingValue is
                // false.
                Assert.False(appSettings.TryDeleteKey(valueName, false).IsFaulted);
                // With true, a missing value is reported as a fault in the result rather than
                // thrown.
                Assert.True(appSettings.TryDeleteKey(valueName, true).IsFaulted);
            }
            finally
            {
                appSettings.TryDeleteKey(valueName, false);
            }
        }

        [Fact]
        public void ClientIdProvider_KeepsTheIdInTheRegistry()
        {
            var registry = new RedirectingRegistryProvider(_registryProvider, KeyName);
            // An empty serial makes FakeHardware return empty strings, so the id cannot come from
            // hardware.
            var noHardware = new FakeHardware(string.Empty);

            var first = new ClientIdProvider(registry, noHardware);
            var id = first.GetClientId();

            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, first.GetClientId());
            // A new provider over the same store must read back the stored id instead of making a
            // new one.
            Assert.Equal(id, new ClientIdProvider(registry, noHardware).GetClientId());
            // The id is kept under the value name "Guid".
            Assert.Equal(id, _registryProvider.TryGetValue(KeyName, "Guid").Value);
        }

        [Fact]
        public void ClientIdProvider_ReplacesABlankStoredId()
        {
            // A stored id of only whitespace counts as missing and is replaced by a new Guid.
            _registryProvider.TrySetValue(KeyName, "Guid", " ");

            var id = new ClientIdProvider(new RedirectingRegistryProvider(_registryProvider, KeyName), new FakeHardware(string.Empty)).GetClientId();

            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, _registryProvider.TryGetValue(KeyName, "Guid").Value);
        }

        [Theory]
        [InlineData("MB-2231-77", true)]
        [InlineData("To be filled by O.E.M.", false)]
        [InlineData("Default string", false)]
        public void ClientIdProvider_DerivesTheIdFromHardwareUnlessTheSerialIsAPlaceholder(string boardSerial, bool sameIdFromAnEmptyStore)
        {
            var hardware = new FakeHardware(boardSerial);
            // The other key starts empty. Equal ids from both stores show the id was derived from
            // the hardware.
            var otherKeyName = KeyName + @"\Other";

            var id = new ClientIdProvider(new RedirectingRegistryProvider(_registryProvider, KeyName), hardware).GetClientId();
            var idFromEmptyStore = new ClientIdProvider(new RedirectingRegistryProvider(_registryProvider, otherKeyName), hardware).GetClientId();

            // A real serial gives the same id from either store. A placeholder serial gives a
            // different id each time.
            Assert.Equal(sameIdFromAnEmptyStore, id == idFromEmptyStore);
        }

        /// <summary>
        /// Sends ClientIdProvider's fixed application key to the test's own key.
        /// </summary>
        private sealed class RedirectingRegistryProvider : IRegistryProvider
        {
            private readonly IRegistryProvider _inner;
            private readonly string _keyName;

            public RedirectingRegistryProvider(IRegistryProvider inner, string keyName)
            {
                _inner = inner;
                _keyName = keyName;
            }

            /// <summary>
            /// The keyName argument is ignored. Every call goes to the test's key.
            /// </summary>
            public TryGetResult<string> TryGetValue(string keyName, string valueName) => _inner.TryGetValue(_keyName, valueName);

            public TryGetResult<T> TryGetValue<T>(string keyName, string valueName) => _inner.TryGetValue<T>(_keyName, valueName);

            public TryResult TrySetValue(string keyName, string valueName, object value, RegistryValueKind valueKind = RegistryValueKind.Unknown) => _inner.TrySetValue(_keyName, valueName, value, valueKind);

            public TryResult TryDeleteValue(string keyName, string valueName, bool throwOnMissingValue) => _inner.TryDeleteValue(_keyName, valueName, throwOnMissingValue);
        }

        /// <summary>
        /// Hardware whose every property reads "x", except the baseboard serial; an empty serial means no hardware data at all.
        /// </summary>
        private sealed class FakeHardware : IHardwareParametersService
        {
            private readonly string _boardSerial;

            public FakeHardware(string boardSerial)
            {
                _boardSerial = boardSerial;
            }

            public IEnumerable<string> GetHardwareParameters(string wmiClassName, string[] propertyNames)
            {
                for (var i = 0; i < propertyNames.Length; i++)
                {
                    // The baseboard SerialNumber returns the serial. Any other property returns
                    // "class.property", for example "C.P" for class C and property P.
                    yield return _boardSerial.Length == 0 ? string.Empty
                        : wmiClassName == "Win32_BaseBoard" && propertyNames[i] == "SerialNumber" ? _boardSerial
                        : wmiClassName + "." + propertyNames[i];
                }
            }
        }
    }
}
