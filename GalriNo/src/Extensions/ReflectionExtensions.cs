/*
 * Returns the assembly that defines a type, through Type.Assembly.
 */
using System;
using System.Reflection;

namespace GalriNo.Extensions
{
    public static class ReflectionExtensions
    {
        public static Assembly GetAssemblyPortable(this Type type)
        {
            return type.Assembly;
        }
    }
}
