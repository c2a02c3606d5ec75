namespace TinyIoC
{
    using System;
    using System.Reflection;

    /// <summary>
    /// Extension methods that expose members of the Type class.
    /// </summary>
    internal static class ReverseTypeExtender
    {
        /// <summary>
        /// Verifies whether or not specified type is class.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is class</returns>
        public static bool IsClass(this Type type)
        {
            // These wrappers only forward to the matching Type property, so callers can use method
            // syntax; each one reads the property on the given type and adds no checks of its own.
            return type.IsClass;
        }

        /// <summary>
        /// Verifies whether or not specified type is abstract.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is abstract</returns>
        public static bool IsAbstract(this Type type)
        {
            // Forwards to Type.IsAbstract, which is also true for interfaces, so a caller wanting
            // concrete classes must check IsClass as well.
            return type.IsAbstract;
        }

        /// <summary>
        /// Verifies whether or not specified type is interface.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is interface</returns>
        public static bool IsInterface(this Type type)
        {
            return type.IsInterface;
        }

        /// <summary>
        /// Verifies whether or not specified type is primitive.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is primitive</returns>
        public static bool IsPrimitive(this Type type)
        {
            // Only the built-in primitives count here; decimal, string and enums are not primitive
            // even though some are value types.
            return type.IsPrimitive;
        }

        /// <summary>
        /// Verifies whether or not specified type is value type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is a value type</returns>
        public static bool IsValueType(this Type type)
        {
            return type.IsValueType;
        }

        /// <summary>
        /// Verifies whether or not specified type is generic type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is a generic type</returns>
        public static bool IsGenericType(this Type type)
        {
            // True for both open definitions such as List<> and closed types such as List<int>;
            // use IsGenericTypeDefinition to tell them apart.
            return type.IsGenericType;
        }

        /// <summary>
        /// Verifies whether or not specified type is generic parameter.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is generic parameter</returns>
        public static bool IsGenericParameter(this Type type)
        {
            return type.IsGenericParameter;
        }

        /// <summary>
        /// Verifies whether or not specified type is generic type definition.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>true, if specified type is generic type definition</returns>
        public static bool IsGenericTypeDefinition(this Type type)
        {
            return type.IsGenericTypeDefinition;
        }

        /// <summary>
        /// The base type for a the specific type.
        /// </summary>
        /// <param name="type">The specific type</param>
        /// <returns>Returns the base type</returns>
        public static Type BaseType(this Type type)
        {
            // Forwards to Type.BaseType, which is null for interfaces and for object itself, so
            // callers walking up the hierarchy must stop on null.
            return type.BaseType;
        }

        /// <summary>
        /// Refers the assembly that contains specific type type.
        /// </summary>
        /// <param name="type">The specific type.</param>
        /// <returns>Returns assembly that contains the specified type.</returns>
        public static Assembly Assembly(this Type type)
        {
            return type.Assembly;
        }
    }
}
