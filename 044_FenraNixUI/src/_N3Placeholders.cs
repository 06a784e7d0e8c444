// Placeholders of N3's FenraNix.UI.Components / FenraNix.UI.ComponentModel types that the
// contracts of this part name. Deleted when N3's real types are merged in.
namespace FenraNix.UI.Components
{
    public interface ILinkResolver
    {
        UIAction Resolve(object link);
    }
}
