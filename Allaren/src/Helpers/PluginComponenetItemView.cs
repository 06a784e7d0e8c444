using Zalledor.UI.Attributes;
using System.ComponentModel;
using FenraNix.UI.Annotations;

namespace Allaren.Helpers
{
    /// <summary>
    /// класс описывающий элемент списка плагинов и их отображения, в котором есть расчет компонента по плагину
    /// </summary>
    public class PluginComponenetItemView
    {

        [UIListColumn(85, AutoSize = true)]
        [DisplayName("Nazwa")]
        public string Name { get; set; }

        [UIListColumn(89, AutoSize = true)]
        [DisplayName("Typ")]
        public string TypeName { get; set; }

    }
}
