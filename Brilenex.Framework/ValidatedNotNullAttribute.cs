using System;

namespace Brilenex.Framework
{
    /// <summary>
    /// Tells code analysis that the method checks this parameter for null.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public sealed class ValidatedNotNullAttribute : Attribute
    {
    }
}
