/*
 * Adapts the context-aware validation overload to the plain IsValid(object) check. On failure it
 * returns a result that names the member when the context supplies one, with the message formatted
 * from the display name.
 */
using System.ComponentModel.DataAnnotations;

namespace FenraNix.ComponentModel.DataAnnotations
{
    abstract class ValidationAttributeBase : ValidationAttribute
    {
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var result = ValidationResult.Success;

            if (!IsValid(value))
            {
                var memberNames = validationContext.MemberName == null ? null : new[] { validationContext.MemberName, };
                result = new ValidationResult(FormatErrorMessage(validationContext.DisplayName), memberNames);
            }

            return result;
        }
    }
}
