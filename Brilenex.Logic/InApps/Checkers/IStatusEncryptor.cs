/*
 * Declares turning a boolean status into an encrypted string.
 */
namespace Brilenex.Logic.InApps.Checkers
{
    public interface IStatusEncryptor
    {
        string Encrypt(bool status);
    }
}
