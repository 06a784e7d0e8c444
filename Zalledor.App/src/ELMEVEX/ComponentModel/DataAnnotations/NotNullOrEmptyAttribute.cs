using System.ComponentModel.DataAnnotations;

namespace ELMEVEX.ComponentModel.DataAnnotations
{
    /// <summary>
    /// The member must have a value: not null and, for a text, not empty.
    /// </summary>
    public class NotNullOrEmptyAttribute : ValidationAttribute
    {
        public override bool IsValid(object value)
        {
            return value is string text ? text.Length > 0 : value != null;
        }
    }
}
