/*
 * Declares wrapping a storage MediaTask in a MediaTaskDecoratorBase for the workflow layer.
 */
using Brilenex.Storage.Models;

using Brilenex.Logic.Workflow.Models;

namespace Brilenex.Logic.Workflow
{
    public interface IMediaTaskDecoratorFactory
    {
        MediaTaskDecoratorBase Create(
            MediaTask mediaTask
        );
    }
}
