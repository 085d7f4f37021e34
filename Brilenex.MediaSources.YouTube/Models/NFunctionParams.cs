/*
 * Immutable pair of an argument name and a function body, both stored exactly as passed.
 */
namespace Brilenex.MediaSources.YouTube.Models
{
    public class NFunctionParams
    {
        public string ArgumentName { get; }
        public string FunctionBody { get; }

        public NFunctionParams(string argumentName, string functionBody)
        {
            ArgumentName = argumentName;
            FunctionBody = functionBody;
        }
    }
}
