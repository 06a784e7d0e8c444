namespace FenraNix.UI.Components
{
    /// <summary>
    /// Tree-aware view model; Version tells saved layout states of the model apart.
    /// </summary>
    public abstract class TreeRelationModelBase : TreeRelationObjectBase
    {
        /// <summary>
        /// Raising it separates new saved layouts from old ones.
        /// </summary>
        protected virtual int Version => 0;
    }
}
