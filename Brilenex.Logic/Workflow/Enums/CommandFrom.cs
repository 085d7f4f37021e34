/*
 * Enumerates where a command came from; Unknown is 0, so it is the enum's default value.
 */
namespace Brilenex.Logic.Workflow.Enums
{
    public enum CommandFrom
    {
        Unknown = 0,
        Downloads = 1,
        MyFiles = 2,
    }
}
