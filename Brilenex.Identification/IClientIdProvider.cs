/*
 * Contract for getting the current client identifier as a string.
 */
namespace Brilenex.Identification
{
    public interface IClientIdProvider
    {
        string GetClientId();
    }
}
