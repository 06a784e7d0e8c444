using FenraNix.UI.Components;

namespace FenraNix.UI
{
    public static partial class UIColors
    {
        /// <summary>
        /// The style colour of a data state; none and information have no colour of their own.
        /// </summary>
        public static UIColor DataStateColor(DataStateType type)
        {
            switch (type)
            {
                case DataStateType.Error:
                case DataStateType.ProviderError:
                case DataStateType.Required:
                    return Danger;
                case DataStateType.Warning: return Warning;
                case DataStateType.Success: return Success;
                default: return Default;
            }
        }
    }
}
