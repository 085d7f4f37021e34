/*
 * Holds the access key that ConvertApi adds to every convert request.
 */
namespace FixerIO.Apis
{
    public static class ConfigurationTokens
    {
        public static readonly string ApiKey = "YOUR_API_KEY";
    }
}
