/*
 * Code-behind for one chat member list item; it only loads its markup layout.
 */
using System.Windows.Controls;
using VPhone.ViewModels.Chat;

namespace VPhone.Views.Chat
{
    public partial class ChatMemberListItemView : UserControl
    {
        public ChatMemberListItemView()
        {
            InitializeComponent();
        }
    }
}
