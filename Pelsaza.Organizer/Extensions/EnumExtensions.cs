using System;
using System.Linq;
using System.Reflection;

namespace Pelsaza.Organizer.Extensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The attribute of type T on the enum value's field, or null.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
        {
            var member = value.GetType().GetField(value.ToString());
            return member?.GetCustomAttributes<T>(false).FirstOrDefault();
        }
    }
}
