using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Reflection;

namespace Brilenex.Framework
{
    /// <summary>
    /// Enum helpers.
    /// </summary>
    public static class EnumExtensions
    {
        private static readonly ConcurrentDictionary<Enum, string> Descriptions = new ConcurrentDictionary<Enum, string>();

        /// <summary>
        /// The text of the member's <see cref="DescriptionAttribute"/>, or its name when it has none; read once per member.
        /// </summary>
        public static string GetCachedDescription(this Enum value)
        {
            return Descriptions.GetOrAdd(value, v =>
            {
                var name = v.ToString();
                var field = v.GetType().GetField(name);
                var attribute = field?.GetCustomAttribute<DescriptionAttribute>();
                return attribute?.Description ?? name;
            });
        }
    }
}
