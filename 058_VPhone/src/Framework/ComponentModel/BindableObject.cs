namespace VPhone.Framework.ComponentModel
{
    /// <summary>
    /// An object announcing changes of its properties (FenraNix.UI's BindableObjectBase).
    /// </summary>
    public abstract class BindableObject : FenraNix.UI.Components.BindableObjectBase
    {
    }
}
