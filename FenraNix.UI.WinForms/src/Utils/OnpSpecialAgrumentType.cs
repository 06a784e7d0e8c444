/*
 * Special argument kinds: opening parenthesis, closing parenthesis and separator.
 */
namespace FenraNix.UI.WinForms.Utils
{
    internal enum OnpSpecialAgrumentType
    {
        OpenParenthesis,
        CloseParenthesis,
        Separator
    }
}
