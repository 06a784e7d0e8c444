/*
 * Data shapes for a saved desktop: its view type, a free-form layout object and a list of windows,
 * each window kept by ids, address, type and caption.
 */
using System;
using System.Collections.Generic;
using ELMEVEX.App.Windows;
using ELMEVEX.UI.Desktop.Controls.Panels;

namespace Zalledor.App.UI.Models
{
	internal class DesktopStateModel
	{
		public DocumentManagerViewType Type { get; set; }
		public List<DesktopWindowStateModel> Windows { get; set; }
		public object Layout { get; set; }
	}
	internal class DesktopWindowStateModel
	{
		public Guid Id { get; set; }
		public Uri Address { get; set; }
		public Guid InstanceId { get; set; }
		public AppWindowType Type { get; set; }
		public string Caption { get; set; }
	}
}
