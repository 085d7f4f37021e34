/*
 * Declares a builder whose GetPath call returns a path string for the repository.
 */
namespace Brilenex.Storage
{
    public interface IRepositoryPathBuilder
    {
        string GetPath();
    }
}
