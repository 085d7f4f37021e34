namespace Brilenex.OperatingSystem.Registry
{
    /// <summary>
    /// Root names that start the full key paths given to <see cref="IRegistryProvider"/>.
    /// </summary>
    public static class RegistryRootTokens
    {
        /// <summary>
        /// The current user's root.
        /// </summary>
        public const string HKEY_CURRENT_USER = "HKEY_CURRENT_USER";
    }
}
