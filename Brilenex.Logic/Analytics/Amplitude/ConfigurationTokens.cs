namespace Brilenex.Logic.Analytics.Amplitude
{
	/// <summary>
	/// Names of the Amplitude user properties the logic layer sets.
	/// </summary>
	public static class ConfigurationTokens
	{
		public const string IsLicensedPropertyName = "is_licensed";
	}
}
