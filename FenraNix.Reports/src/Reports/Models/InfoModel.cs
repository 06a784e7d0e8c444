/*
 * Base for report models that carry a name, a display name and a description. Name follows
 * DisplayName automatically until it is assigned directly. The Group properties hold fixed
 * captions that UIGroup attributes refer to by property name. Those marked with GroupSettings nest
 * under the Settings group, in the order given by their UILayout numbers. Validation adds a
 * warning for long display names, and ToString combines the type's display name with DisplayName.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using FenraNix.UI.Annotations;
using FenraNix.UI.ComponentModel;
using FenraNix.UI.Components;
using FenraNix.Utils;
using System.ComponentModel.DataAnnotations;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.Reports.Data;
using FenraNix.DB;
using UI = FenraNix.UI;
using DB = FenraNix.DB;

namespace FenraNix.Reports.Models
{
    [DefaultProperty(nameof(DisplayName))]
    public abstract class InfoModel : BaseModel
    {
        #region ..Groups..

        /// <summary>
        /// These read-only strings carry no model data. Attributes such as UIGroup("GroupGeneral")
        /// on Name point to them by property name.
        /// </summary>
        [UIGroup]
        [UILayout(21)]
        public string GroupGeneral => "General";
        [UIGroup]
        [UILayout(23)]
        public string GroupSettings => "Settings";
        [UIGroup("GroupSettings", true)]
        [UILayout(26)]
        public string GroupSettingsColumns => "Columns";
        [UIGroup("GroupSettings", true)]
        [UILayout(28)]
        public string GroupSettingsSql => "SQL";
        [UIGroup("GroupSettings", true)]
        [UILayout(30)]
        public string GroupSettingsSourcesRelations => "Sources Relations";
        [UIGroup("GroupSettings", true)]
        [UILayout(32)]
        public string GroupSettingsExtensionsRelations => "Extensions Relations";
        [UIGroup("GroupSettings", true)]
        [UILayout(34)]
        public string GroupSettingsArguments => "Arguments";
        [UIGroup("GroupSettings", true)]
        [UILayout(36)]
        public string GroupSettingsVariants => "Variants";
        [UIGroup("GroupSettings", true)]
        [UILayout(38)]
        public string GroupSettingsLayouts => "Layouts";
        [UIGroup("GroupSettings", true)]
        [UILayout(41)]
        public string GroupSettingsValue => "Value";
        [UIGroup("GroupSettings", true)]
        [UILayout(43)]
        public string GroupSettingsPrimitives => "Primitives";
        [UIGroup("GroupSettings", true)]
        [UILayout(45)]
        public string GroupSettingsIcon => "Icon";
        [UIGroup("GroupSettings", true)]
        [UILayout(47)]
        public string GroupSettingsForeColor => "Fore Color";
        [UIGroup("GroupSettings", true)]
        [UILayout(49)]
        public string GroupSettingsBackColor => "Back Color";
        [UIGroup("GroupSettings", true)]
        [UILayout(51)]
        public string GroupSettingsStyle => "Style";
        [UIGroup("GroupSettings", true)]
        [UILayout(53)]
        public string GroupSettingsOrder => "Order";
        [UIGroup("GroupSettings", true)]
        [UILayout(55)]
        public string GroupSettingsSettings => "Settings";

        #endregion

        /// <summary>
        /// Starts true so that a new model's Name tracks DisplayName. Any write through the Name
        /// setter clears it for good.
        /// </summary>
        private bool _isAutoName = true;
        string _name;
        string _displayName;
        string _description;

        [UIGroup("GroupGeneral")]
        [UILayout(Row = 0, Column = 1)]
        [Identifier]
        [UIString(MaximumLength = 64)]
        public virtual string Name
        {
            get => _name;
            set
            {
                SetValue(nameof(Name), ref _name, value.ToIdentifier());
                // The flag is cleared even when SetValue reports no change. Assigning the current
                // name again still stops auto-naming.
                _isAutoName = false;
            }
        }
        [UIGroup("GroupGeneral")]
        [UILayout(Row = 0, Column = 0, Order = 1)]
        [Required]
        [UIString(MaximumLength = 128)]
        [UIListColumn(Order = 1, SizeMode = global::FenraNix.UI.Annotations.UIListColumnSizeMode.Fill)]
        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                // Name is regenerated only when the trimmed DisplayName actually changed and
                // auto-naming is still on. The write goes to _name directly, bypassing the Name
                // setter, so _isAutoName stays true.
                if (SetValue(nameof(DisplayName), ref _displayName, value?.Trim()))
                {
                    if (_isAutoName)
                        SetValue(nameof(Name), ref _name, _displayName.ToIdentifier());
                }
            }
        }
        [UIGroup("GroupGeneral")]
        [UILayout(Row = 1, Column = 0, Order = 2, ColumnSpan = 2)]
        [UIString(UIStringType.MultiLine, MaximumLength = 2048)]
        public virtual string Description
        {
            get => _description;
            set => SetValue(nameof(Description), ref _description, value?.Trim());
        }

        public override void Validate(DataStateBuilder stateBuilder)
        {
            base.Validate(stateBuilder);

            var displayName = DisplayName;
            // A name over 32 characters only produces a warning, while the hard limit is 128. A
            // null DisplayName skips the check, because null?.Length > 32 is false.
            if (displayName?.Length > 32)
                stateBuilder.Add(nameof(DisplayName), DataStateType.Warning, "Please use description field for long display name.");
        }
        public override string ToString()
        {
            // GetType() here is the parameterless object method, not BaseModel's string overload.
            // A type whose descriptor name is X and a DisplayName of Y give "X: Y", and a null
            // DisplayName gives "X: ".
            return string.Format("{0}: {1}", UIMemberDisplayDescriptorProvider.GetDescriptor(GetType()).DisplayName, DisplayName ?? string.Empty);
        }
    }
}
