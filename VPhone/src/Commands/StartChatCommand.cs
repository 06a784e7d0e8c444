/*
 * Command that starts a chat conversation from an ID, an employee or a one-item list. Each input
 * is normalised to a list of integer IDs, and the first ID is used.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenraNix.UI;
using VPhone.Models;
using VPhone.ResourcesClasses;
using VPhone.ViewModels;

namespace VPhone.Commands
{
    public class StartChatCommand : CommandBase<object>
    {
		/// <summary>
		/// A list is accepted only with exactly one item, so a multi-selection disables the
		/// command.
		/// </summary>
		protected override bool CanExecuteCore(object parameter)
		{
			switch (parameter)
			{
				case int id:
				case EmployeeListModel employee:
					return true;

				default:
					return parameter is IList list && list.Count == 1;
			}
		}

        protected override void ExecuteCore(object parameter)
        {
			// The guard is repeated here because the base Execute does not check CanExecute.
			if (!CanExecute(parameter))
				return;

			object idOrEmployee;
			switch (parameter)
			{
				case int id:
					idOrEmployee = new List<int> {id};
					break;
				case EmployeeListModel employee:
					idOrEmployee = new List<EmployeeListModel> {employee};
					break;
				default:
					idOrEmployee = parameter;
					break;
			}

			parameter = idOrEmployee;

			// Employees without CanChat are filtered out. For example, a single employee with
			// CanChat false yields an empty list, and the command returns without any message.
			if (parameter is IList list)
			{
				var localList = list.Cast<object>().ToList();
				if (localList.Any(x => x is EmployeeListModel))
					parameter = localList.Cast<EmployeeListModel>().Where(x => x.CanChat).Select(x => x.ID).ToList();

				else if (localList.Any(x => x is ChatMemberViewModel))
					parameter = localList.Cast<ChatMemberViewModel>().Select(x => x.Identity.Id).ToList();

				else if (localList.Any(x => x is int))
					parameter = localList.Cast<int>().ToList();

				else
					return;

				if (!((IList<int>) parameter).Any())
					return;
			}

			if (!Program.ChatEnabled)
			{
				UIManager.ShowMessageAsync(this, new UIMessage(UIMessageType.Warning, ExceptionNames.ChatNotActiveAxception));
				return;
			}

            Program.Chat.StartConversation(((IList<int>)parameter).FirstOrDefault());
        }
    }
}
