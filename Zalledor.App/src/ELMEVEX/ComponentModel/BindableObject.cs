namespace ELMEVEX.ComponentModel
{
    /// <summary>
    /// A view model that announces changes of its properties (FenraNix.UI's BindableObjectBase).
    /// </summary>
    public abstract class BindableObject : FenraNix.UI.Components.BindableObjectBase
    {
    }
}
