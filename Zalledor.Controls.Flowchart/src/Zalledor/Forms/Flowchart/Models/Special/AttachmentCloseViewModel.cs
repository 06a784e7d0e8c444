/*
 * Wraps an AttachmentCloseModel for editing in a form, with two properties that read from the
 * model and write back through SetValue, plus a validation rule and a display title. The model is
 * created empty or taken from Model.Clone() of a passed-in model. Validation runs the base checks,
 * then flags the object type as required while it is still None.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Zalledor.Forms.Flowchart.Resources;
using Zalledor.Internal.Enums;
using FenraNix.UI.Annotations;
using FenraNix.Collections;
using FenraNix.UI;
using FenraNix.Utils;
using Zalledor.Data.Internal.CRM.Events.Flowchart.Models;

namespace Zalledor.Forms.Flowchart.Models.Special
{
    [UIDisplay(typeof(Names))]
    [UIWindowLayout(MinWidth = 300, MinHeight = 130)]
    public class AttachmentCloseViewModel : FenraNix.UI.Components.TreeRelationModelBase
    {
        #region ================================  PROPERTIES  ============================================================

        /// <summary>
        /// Hidden from property browsing, so the form shows only the two editable properties that
        /// read and write this model's fields.
        /// </summary>
        [Browsable(false)]
        public AttachmentCloseModel Model { get; }


        [UILayout(22)]
        [DisplayName("Rodzaj załącznika")]
        public FlowChartElementAttachmentType AttachmentType
        {
            get { return Model.AttachmentType; }
            // SetValue gets the property name, a getter, a setter and the new value, so the value
            // itself is stored only in Model.
            set { SetValue(nameof(AttachmentType), () => Model.AttachmentType, v => Model.AttachmentType = v, value); }
        }

        [UILayout(30)]
        [DisplayName("Objekt")]
        public FlowChartElementObjectType ObjectType
        {
            get { return Model.ObjectType; }
            set { SetValue(nameof(ObjectType), () => Model.ObjectType, v => Model.ObjectType = v, value); }
        }

        #endregion
        #region ================================  FIELDS  ================================================================


        #endregion
        #region ================================================  METHODS  ============================================

        public void Ok()
        {
        }
        #endregion
        #region ================================================  CONSTRUCTING  =======================================
        public AttachmentCloseViewModel()
        {
            Model = new AttachmentCloseModel();
        }
        public AttachmentCloseViewModel(AttachmentCloseModel model)
        {
            // Model holds the result of model.Clone() rather than the argument, so callers should
            // read edited values back from Model.
            Model = (AttachmentCloseModel)model.Clone();
        }

        #endregion

        #region ================================================  EVENT HANDLERS  =====================================

        public override void Validate(FenraNix.UI.Components.DataStateBuilder builder)
        {
            // Base checks run first, then the object type rule adds its own entry to the same
            // builder.
            base.Validate(builder);

            // None counts as not chosen, so leaving the default reports the field as Required with
            // a message to pick an object type.
            if (ObjectType == FlowChartElementObjectType.None)
                builder.Add(nameof(ObjectType), FenraNix.UI.Components.DataStateType.Required, "Proszę wybrać typ obiektu");
        }

        public override string ToString()
        {
            return Zalledor.Forms.Flowchart.Resources.Names.AttachmentClose;
        }
        #endregion
        #region ================================================  COMMANDS  ===========================================
        #endregion
    }
}
