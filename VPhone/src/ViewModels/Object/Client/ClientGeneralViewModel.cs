/*
 * Exposes a client's id, code, tax identifiers, status and an identity sub-view whose concrete
 * class depends on the client type. Type and Status are plain casts of the model's numeric Type
 * and StatusID.
 */
using System;
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Client
{
    [UIDisplay(typeof(ClientNames))]
    public class ClientGeneralViewModel : UIViewModelElement<ClientModel>
    {
        private ClientIdentityViewModelBase _identity;

        public ClientType Type => (ClientType)Model.Type;

        [UILayout(Row = 0, Column = 0, ColumnSpan = 2, ColumnSize = 2f)]
        public int Id => Model.ID;

        [UILayout(Row = 1, Column = 0, ColumnSpan = 2)]
        public string Code => Model.Code;

        [UILayout(Row = 0, Column = 2, RowSpan = 2, ColumnSpan = 3)]
        [UILabel(Show = false)]
        public ClientIdentityViewModelBase Identity
        {
            get
            {
                var type = Type;

                // The identity child is rebuilt whenever the model's type no longer matches the
                // cached child. For example, if a person view is cached and Type is now Company,
                // the old child is detached with SetChild(false), and a
                // ClientAsCompanyIdentityViewModel is created and attached. Later reads reuse it
                // until Type changes again.
                if (_identity == null || _identity.GetIdentityTypeId() != type)
                {
                    if (_identity != null)
                        SetChild(_identity, false);

                    _identity = (ClientIdentityViewModelBase)Activator.CreateInstance(ClientIdentityViewModelBase.GetIdentityType(type));

                    if (_identity != null)
                        SetChild(_identity, true);
                }

                return _identity;
            }
        }

        [UILayout(Row = 2, Column = 0)]
        public string Nip => Model.Nip;

        [UILayout(Row = 2, Column = 2, ColumnSize = 5f)]
        public string Regon => Model.Regon;

        [UILayout(Row = 2, Column = 3, ColumnSize = 5f)]
        public ClientStatus Status => (ClientStatus)Model.StatusID;
    }
}
