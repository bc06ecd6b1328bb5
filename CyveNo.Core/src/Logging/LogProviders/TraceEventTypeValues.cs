/*
 * Finds the System.Diagnostics.TraceEventType enum by reflection in the assembly returned for
 * typeof(Uri), and stores the int values of five of its members. All fields are set once, in the
 * static constructor.
 */
using System;
using System.Linq.Expressions;

namespace CyveNo.Core.Logging.LogProviders
{
    internal static class TraceEventTypeValues
    {
        internal static readonly Type Type;
        internal static readonly int Verbose;
        internal static readonly int Information;
        internal static readonly int Warning;
        internal static readonly int Error;
        internal static readonly int Critical;

        static TraceEventTypeValues()
        {
            var assembly = typeof(Uri).GetAssemblyPortable();
            // If either lookup fails, the constructor returns early. Type then stays null and
            // every level stays 0, so check Type before trusting a level.
            if (assembly == null)
            {
                return;
            }

            Type = assembly.GetType("System.Diagnostics.TraceEventType");
            if (Type == null)
            {
                return;
            }
            Verbose = (int)Enum.Parse(Type, "Verbose");
            Information = (int)Enum.Parse(Type, "Information");
            Warning = (int)Enum.Parse(Type, "Warning");
            Error = (int)Enum.Parse(Type, "Error");
            Critical = (int)Enum.Parse(Type, "Critical");
        }
    }
}
