/*
 * Defines a duplicable report-page window. Creating content first demands the page's permission
 * and loads the page. It then builds either a scheme-based view model driven by
 * SchemeReportPageController or a ReportPageControl bound to per-instance settings. When a window
 * is duplicated, CopyContentState writes the source's stored settings and grid context to the new
 * instance's settings location.
 */
using System;
using System.Linq;
using Zalledor.App.Windows.Groups;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Security;
using Zalledor.Settings;
using Zalledor.UI;
using Zalledor.UI.Reports;
using Zalledor.UI.Reports.Controls;
using Zalledor.UI.ViewModels;
using ELMEVEX.App.Windows;
using FenraNix.UI;

namespace Zalledor.App.Windows.Documents
{
	public class ReportPageWindowDefinition : AllarenAppDocumentDefinitionBase
	{
		readonly ReportPageIdentity _identity;

		public bool IsFavorite { get; }

		public override string MenuId => _identity.MenuId;
		/// <summary>
		/// A favourite always lands in MojeZakladki. Otherwise the identity's menu group is passed
		/// to WhenNot, with an Empty check and MojeZakladki as the alternative.
		/// </summary>
		public override Guid GroupId => IsFavorite ? AllarenAppWindowGroupIds.MojeZakladki : _identity.MenuGroupId.WhenNot(x => x == Guid.Empty, AllarenAppWindowGroupIds.MojeZakladki);
		public override string Caption => _identity.Caption;

		public override bool SupportDuplication => true;

		public ReportPageWindowDefinition(ReportPageIdentity identity, bool isFavorite)
		{
			AllarenGuard.ArgumentNotNull(identity, nameof(identity));

			_identity = identity;
			IsFavorite = isFavorite;
		}

		public override object CreateObjectContent(AllarenAppWindowCreateArguments arguments)
		{
			PermissionRule.Create(_identity.Tid).Demand();

			var page = ListReportManager.GetPage(_identity.Id);
			if (page == null)
				throw new Exception("Page not found.");

			switch (page.ZrodloSzablonuTyp)
			{
				case ZakladkaRaportowaZrodloSzablonu.Widok:
				{
					// The cast to int? makes an empty id list give null rather than 0. A missing
					// scheme id and a missing latest version both end in the same "Page not
					// found." exception.
					var schemeId = page.ZrodloSchematyWidokuIds.Cast<int?>().FirstOrDefault();
					var schemeVersion = schemeId.HasValue ? DesignViewModelManager.GetLatestSchemeVersion(schemeId.Value) : null;
					if (schemeVersion == null)
						throw new Exception("Page not found.");

					return new UIModelContext(
						DesignViewModelManager.CreateViewModel(schemeVersion.Definition),
						new SchemeReportPageController());
				}

				default:
					// The location is built from the identity and this window's instance id, so
					// each duplicate reads and saves its own settings.
					var settings = new DbSettingsContext(ListReportManager.GetReportPageSettingsLocation(_identity, arguments.InstanceId));
					return new ReportPageControl(page, settings);
			}
		}

		public override void CopyContentState(AppDesktopWindow window, AppWindowIdentity newInstanceIdentity)
		{
			// Only ReportPageControl content is copied. Scheme-based content returns without
			// copying anything.
			if (!(window.Content is ReportPageControl page))
				return;

			var sourceLocation = page.SettingsContext.Location;
			var destLocation = ListReportManager.GetReportPageSettingsLocation(page.PageModel.ID, newInstanceIdentity.InstanceId);

			// The stored settings value (a JSON object of the page's settings) is copied as-is, with
			// the list as it is now (the source stores it only as it closes), so the duplicate opens
			// with the source's current layout and filters.
			var xml = SettingsManager.GetValue<object>(sourceLocation, null);
			SettingsManager.SetValue(destLocation, xml);
			// The grid's layout (its widths) goes into the page's context first, as the list's Save does.
			UIManager.ExecuteAsync(page, UICommand.SaveLayoutState()).Wait();
			if (page.GridContext != null)
			{
				// This context opens the destination after the raw value has been written there,
				// then adds GridContext and saves.
				var copy = new DbSettingsContext(destLocation);
				copy["GridContext"] = FenraNix.Reports.ReportManager.SaveListReportContextToString(page.GridContext);
				copy.Save();
			}
		}
	}
}
