/*
 * Result states, where zero means success.
 */
namespace ImportPlugin.Enums
{
    public enum eResultStatus
    {
        Success = 0,
        Inactive = 1,
        Error = 2
    }
}
