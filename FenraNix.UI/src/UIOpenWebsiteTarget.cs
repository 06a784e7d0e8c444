/*
 * Passed to OpenWebsiteAsync to say where the address opens.
 */
namespace FenraNix.UI
{
    public enum UIOpenWebsiteTarget
    {
        Default,
        NewTab,
        SameTab
    }
}
