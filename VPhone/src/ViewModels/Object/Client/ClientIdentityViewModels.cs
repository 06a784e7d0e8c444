/*
 * Provides one identity sub-view per client type. The person and farmer views show surname and
 * first name, and the farmer view adds document details; the company view shows a multi-line name.
 * The base class maps between a ClientType and the concrete view class in both directions, and
 * ClientGeneralViewModel uses that pair to decide when to replace its identity child.
 */
using System;
using FenraNix.UI.Annotations;
using VPhone.Framework;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.Client
{
    [UIDisplay(typeof(ClientNames))]
    public abstract class ClientIdentityViewModelBase : UIViewModelElement<ClientModel>
    {
        /// <summary>
        /// Any class other than the person and farmer views reports Company.
        /// </summary>
        public ClientType GetIdentityTypeId()
        {
            return this is ClientAsPersonIdentityViewModel ? ClientType.Person : this is ClientAsFarmerIdentityViewModel ? ClientType.Farmer : ClientType.Company;
        }

        /// <summary>
        /// Any value other than Person or Farmer maps to the company view. The two maps must stay
        /// inverse: Farmer gives ClientAsFarmerIdentityViewModel, whose GetIdentityTypeId gives
        /// Farmer back. A type that mapped to a view reporting a different type would make
        /// ClientGeneralViewModel recreate the identity child on every read.
        /// </summary>
        public static Type GetIdentityType(ClientType typeId)
        {
            return typeId == ClientType.Person ? typeof(ClientAsPersonIdentityViewModel) : typeId == ClientType.Farmer ? typeof(ClientAsFarmerIdentityViewModel) : typeof(ClientAsCompanyIdentityViewModel);
        }
    }

    [UIDisplay(typeof(ClientNames))]
    public sealed class ClientAsPersonIdentityViewModel : ClientIdentityViewModelBase
    {
        [UILayout(Row = 1)]
        public string FirstName => Model.FirstName;

        [UILayout(Row = 0)]
        public string Surname => Model.Surname;

        /// <summary>
        /// Surname comes first, then the first name, separated by a space. A null from the join
        /// helper becomes an empty string.
        /// </summary>
        public override string ToString()
        {
            return AllarenDataHelper.JoinWithoutNullOrEmpty(" ", Surname, FirstName) ?? string.Empty;
        }
    }

    [UIDisplay(typeof(ClientNames))]
    public sealed class ClientAsFarmerIdentityViewModel : ClientIdentityViewModelBase
    {
        [UILayout(Row = 0, Column = 1)]
        public string FirstName => Model.FirstName;

        [UILayout(Row = 0, Column = 0)]
        public string Surname => Model.Surname;

        [UILayout(Row = 1, Column = 0)]
        public string DocumentIdentityNumber => Model.DocumentIdentityNumber;

        [UILayout(Row = 2, Column = 0, ColumnSpan = 2)]
        public string Issuer => Model.Issuer;

        [UILayout(Row = 1, Column = 1)]
        public string IssueDate => Model.IssueDate;

        public override string ToString()
        {
            return AllarenDataHelper.JoinWithoutNullOrEmpty(" ", Surname, FirstName) ?? string.Empty;
        }
    }

    [UIDisplay(typeof(ClientNames))]
    public sealed class ClientAsCompanyIdentityViewModel : ClientIdentityViewModelBase
    {
        [UILayout]
        [UIString(UIStringType.MultiLine, 3, 3)]
        public string Name => Model.Name;

        /// <summary>
        /// A null name gives an empty string.
        /// </summary>
        public override string ToString()
        {
            return Name ?? string.Empty;
        }
    }
}
