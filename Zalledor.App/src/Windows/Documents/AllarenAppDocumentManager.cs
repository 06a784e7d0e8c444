/*
 * Resolves one document manager from composition exports and caches it. It also keeps the current
 * user's saved window instances as rows in tb_appcustomwindows. RegisterUserInstance inserts a row
 * and returns a new identity whose definition is a FavoriteWindowDefinition carrying that row's
 * id. UnregisterUserInstance and RenameUserInstance accept only windows with such a definition and
 * use the id to delete or update the row. GetUserInstances reads back the rows for the current
 * user and one desktop. Register and a successful Unregister raise static events after their
 * transaction commits; Rename raises none, and the menu and visibility queries are left abstract
 * for the exported implementation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.App.Core.Resources;
using Zalledor.App.Windows.Documents;
using Zalledor.Data.DB;
using Zalledor.Services;
using ELMEVEX.App.Windows;
using FenraNix.Utils;

namespace Zalledor.App.Windows.Documents
{
	public abstract class AllarenAppDocumentManager
	{
		#region Instance

		private static AllarenAppDocumentManager _instance;
		/// <summary>
		/// Lazily resolved once from composition exports; First throws if no Allaren component
		/// exports a manager.
		/// </summary>
		public static AllarenAppDocumentManager Instance => _instance ?? (_instance = ApplicationComponentManager.GetExports<AllarenAppDocumentManager>().First(ApplicationComponentManager.IsAllarenComponent).Instance);

		#endregion

		#region Events

		/// <summary>
		/// Raised with no arguments after RegisterUserInstance has committed its insert.
		/// </summary>
		public static event Action UserInstanceRegister;
		/// <summary>
		/// Raised only when UnregisterUserInstance actually deleted at least one row.
		/// </summary>
		public static event Action UserInstanceUnregister;

		#endregion

		#region Methods

		public abstract IEnumerable<AllarenAppWindowDefinitionInfo> GetAllWindowDefinitionsVisibleInMenu();
		public abstract IEnumerable<AllarenAppWindowDefinitionInfo> GetMainWindowNativeDefinitions();
		public abstract IEnumerable<AllarenAppWindowDefinitionInfo> GetModuleWindowNativeDefinitions(Guid windowId);
		public abstract AllarenAppWindowDefinitionInfo GetHiddenNativeWindowsDefinition(Guid windowProviderId);
		public abstract bool IsVisible(AllarenAppWindowDefinitionInfo definitionInfo);
		public abstract bool IsVisible(IAppWindowDefinition definition, Uri address);

		/// <summary>
		/// Both arguments must be non-null. The stored row ties together the current user, the
		/// desktop id and the window's address, instance id and caption.
		/// </summary>
		public static AppWindowIdentity RegisterUserInstance(AppDesktop desktop, AppWindowIdentity identity)
		{
			AllarenGuard.ArgumentNotNull(desktop, nameof(desktop));
			AllarenGuard.ArgumentNotNull(identity, nameof(identity));

			int id;
			using (var link = DbManager.CreateLink())
			using (var transaction = link.Begin())
			{
				var changer = new FenraNix.DB.Utils.DbTableChanger("tb_appcustomwindows", "acw_id", true);
				// The ids are stored as strings, which GetUserInstances depends on when it
				// filters. Trailing slashes are trimmed from the address, so an address ending in
				// '/' is saved without it. The caption is picked by FirstNotNullOrEmpty from the
				// custom caption first, then the definition's caption.
				var c = changer.Records.Add(new FenraNix.DB.Utils.DbRecordValues
				{
					["acw_ownerid"] = AllarenAppContext.UserID,
					["acw_destopid"] = desktop.Id.ToString(),
					["acw_windowuri"] = identity.Address.ToString().TrimEnd('/'),
					["acw_instanceid"] = identity.InstanceId.ToString(),
					["acw_caption"] = AllarenDataHelper.FirstNotNullOrEmpty(identity.CustomCaption, identity.Definition.Caption)
				});
				changer.Execute(link);

				// Commit follows Execute. If Execute throws, the transaction is disposed
				// uncommitted and neither the id read nor the event below happens.
				transaction.Commit();

				// The added record's key, read once the insert has run, becomes the favourite's
				// row id. The cast assumes the key is an int.
				id = (int)c.Key;
			}
			// The event is raised outside the using blocks, so listeners run only after the row is
			// committed and the link is closed.
			UserInstanceRegister?.Invoke();

			// Address, instance id and custom caption are kept. Only the definition is wrapped, so
			// the later Unregister and Rename type checks can find the row id.
			return new AppWindowIdentity(new FavoriteWindowDefinition(id, identity.Definition), identity.Address, identity.InstanceId, identity.CustomCaption);
		}
		public static bool UnregisterUserInstance(AppDesktopWindow window)
		{
			AllarenGuard.ArgumentNotNull(window, nameof(window));

			// Windows whose definition isn't a FavoriteWindowDefinition return false without any
			// database work.
			if (!(window.Identity.Definition is FavoriteWindowDefinition favoriteDefinition))
				return false;

			int result;
			using (var link = DbManager.CreateLink())
			using (var transaction = link.Begin())
			{
				result = link.ExecuteNonQuery("DELETE FROM tb_appcustomwindows WHERE acw_id={0}", favoriteDefinition.FavoriteDefinitionID);

				transaction.Commit();
			}
			// A row id that no longer exists affects zero rows. The method then returns false and
			// raises no event.
			if (result > 0)
				UserInstanceUnregister?.Invoke();

			return result > 0;
		}
		/// <summary>
		/// Changes only the stored caption and requires a non-empty newCaption. It returns false
		/// for non-favourite windows or when no row matched, and it raises no event.
		/// </summary>
		internal static bool RenameUserInstance(AppDesktopWindow window, string newCaption)
		{
			AllarenGuard.ArgumentNotNull(window, nameof(window));
			AllarenGuard.ArgumentNotNullOrEmpty(newCaption, nameof(newCaption));

			if (!(window.Identity.Definition is FavoriteWindowDefinition favoriteDefinition))
				return false;

			int result;
			using (var link = DbManager.CreateLink())
			using (var transaction = link.Begin())
			{
				result = link.ExecuteNonQuery("UPDATE tb_appcustomwindows SET acw_caption={1} WHERE acw_id={0}", favoriteDefinition.FavoriteDefinitionID, newCaption);

				transaction.Commit();
			}
			return result > 0;
		}

		/// <summary>
		/// Filters on the current user and on the desktop id as a string, matching how
		/// RegisterUserInstance writes desktop.Id.ToString().
		/// </summary>
		public static IList<UserInstanceInfo> GetUserInstances(Guid desktopId)
		{
			try
			{
				var query = new FenraNix.Sql.SqlQuerySelect();
				var t = query.From.Add("tb_appcustomwindows");

				query.Select.Add(t, "acw_id", "ID");
				query.Select.Add(t, "acw_ownerid", "OwnerID");
				query.Select.Add(t, "acw_destopid", "DesktopID");
				query.Select.Add(t, "acw_windowuri", "WindowProviderUri");
				query.Select.Add(t, "acw_instanceid", "InstanceID");
				query.Select.Add(t, "acw_caption", "Caption");

				query.Where.AddEquals(t, "acw_ownerid", FenraNix.Sql.SqlExpression.Argument(AllarenAppContext.UserID));
				query.Where.AddEquals(t, "acw_destopid", FenraNix.Sql.SqlExpression.Argument(desktopId.ToString()));

				DbQueryManager.WithInfo(query, "c8369fb050c4452ba491fbd5f8c50c2c", AllarenDbQueryAuthors.RL3);

				// The column aliases set above match the UserInstanceInfo property names.
				return DbPrepareQueries.GetOrExecute(null, query).Result.ToObjects<UserInstanceInfo>();
			}
			catch
			{
				// Any failure in building or running the query yields an empty list, so callers
				// can't tell an error from a desktop with no saved windows.
				return new List<UserInstanceInfo>();
			}
		}

		#endregion

		/// <summary>
		/// Row shape for GetUserInstances. Apart from ID and OwnerID, the ids stay as the strings
		/// written by RegisterUserInstance.
		/// </summary>
		public class UserInstanceInfo
		{
			public int ID { get; set; }
			public int OwnerID { get; set; }
			public string DesktopID { get; set; }
			public string WindowProviderUri { get; set; }
			public string InstanceID { get; set; }
			public string Caption { get; set; }
		}
	}
}
