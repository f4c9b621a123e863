/*
 * Looks up an enum value by the exact, case-sensitive name of its member, scanning the type's
 * runtime fields by reflection.
 */
using System;
using System.Reflection;

namespace SelleLio.Extensions
{
    public static class EnumEx
    {
        /// <summary>
        /// Gets the value whose member name equals description (not a [Description] attribute)
        /// </summary>
        public static T GetValueFromDescription<T>(string description)
        {
            var type = typeof(T);
            // Non-enum types are rejected before any field is examined.
            if (!type.GetTypeInfo().IsEnum)
            {
                throw new InvalidOperationException();
            }

            foreach (var field in type.GetRuntimeFields())
            {
                if (field.Name == description)
                {
                    // Enum members are static fields, so reading with a null target returns the
                    // member value.
                    return (T)field.GetValue(null);
                }
            }

            throw new ArgumentException("Not found.", "description");
        }
    }
}
