/*
 * Declares a factory whose Create method hands out a MediaContext.
 */
namespace Brilenex.Storage
{
    public interface IMediaContextFactory
    {
        MediaContext Create();
    }
}
