using FenraNix.UI;
using FenraNix.UI.Annotations;

namespace Zalledor.Services.Lite
{
    /// <summary>
    /// The Allaren Lite web app at an address, shown in a web view.
    /// </summary>
    [UIWindowLayout(Width = 1024, Height = 768)]
    public class AllarenLiteAppViewModel
    {
        [UILayout(RowSizeMode = SizeMode.Fill)]
        [UILabel(Show = false)]
        [UIWebSource(type: UIWebSourceType.Url)]
        public string Address { get; }

        public AllarenLiteAppViewModel(string address)
        {
            Address = address;
        }

        public override string ToString() => "Allaren Lite - " + Address;
    }
}
