/*
 * Classifies reported exceptions, each member carrying a lowercase Description label, such as
 * "network" for Network.
 */
using System.ComponentModel;

namespace Brilenex.Analytics.Models
{
    public enum ExceptionType
    {
        [Description("fatal")]
        Fatal,
        [Description("handled")]
        Handled,
        [Description("user")]
        User,
        [Description("app")]
        App,
        [Description("network")]
        Network,
        [Description("platform")]
        Platform
    }
}
