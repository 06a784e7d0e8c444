/*
 * Names three kinds of node change with fixed values: property, structure, root replacement.
 */
namespace FenraNix.IO
{
    public enum VirtualFileExplorerNodeChange
    {
        Property = 0, 
        Structure = 1,
        RootReplace = 2,
    }
}
