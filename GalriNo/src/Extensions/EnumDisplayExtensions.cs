/*
 * Turns an enum value into a label taken from its member's attributes, falling back to the member
 * name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace GalriNo.Extensions
{
    public static class EnumDisplayExtensions
    {
        /// <summary>The member's [Display(Name)], else its [Description], else its name.</summary>
        public static string ToDisplayName(this Enum value)
        {
            // Combined flags or undefined numbers have no matching field, because ToString gives a
            // comma list or a number, so that text itself is returned.
            var field = value.GetType().GetField(value.ToString());
            if (field == null) return value.ToString();
            var display = field.GetCustomAttribute<DisplayAttribute>();
            // GetName honours a ResourceType, so the label may be localised.
            if (display?.GetName() != null) return display.GetName();
            return field.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }

        /// <summary>The member's [Description], else its name.</summary>
        public static string GetDescription(this Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
        }
    }
}
