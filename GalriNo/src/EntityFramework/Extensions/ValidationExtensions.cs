using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using GalriNo.Utilities;

namespace GalriNo.EntityFramework.Extensions
{
    public static class ValidationExtensions
    {
        /// <summary>The validation errors as a flat list: Name = property, Value = error message.</summary>
        public static List<NameValue> Humanize(this DbEntityValidationException exception)
        {
            return exception.EntityValidationErrors
                .SelectMany(e => e.ValidationErrors)
                .Select(e => new NameValue(e.PropertyName, e.ErrorMessage))
                .ToList();
        }
    }
}
