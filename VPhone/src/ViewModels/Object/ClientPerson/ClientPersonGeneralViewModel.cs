/*
 * Read-only view of a client person's basic data in a three-row grid. The owning client's name
 * fills the first row, the person's names the second, and position title, position and influence
 * the third.
 */
using FenraNix.UI.Annotations;
using VPhone.Models;
using VPhone.ResourcesClasses;
using FenraNix.UI;

namespace VPhone.ViewModels.Object.ClientPerson
{
    [UIDisplay(typeof(ClientPersonNames))]
    public class ClientPersonGeneralViewModel : UIViewModelElement<ClientPersonModel>
    {
        /// <summary>
        /// Shows the model's ClientName, not the person's own name.
        /// </summary>
        [UILayout(Row = 0, ColumnSpan = 3)]
        public string Contractor => Model.ClientName;

        [UILayout(Row = 1, Column = 0)]
        public string Firstname => Model.Firstname;

        [UILayout(Row = 1, Column = 1, ColumnSpan = 2)]
        public string Surname => Model.Surname;

        [UILayout(Row = 2, Column = 0)]
        public string PositionTitle => Model.PositionTitle;

        [UILayout(Row = 2, Column = 1)]
        public string Position => Model.Position;

        [UILayout(Row = 2, Column = 2)]
        public string Influence => Model.Influence;
    }
}
