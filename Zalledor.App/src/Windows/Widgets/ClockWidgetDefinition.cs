/*
 * Provides a clock widget whose content is a full-size label showing local time as HH:mm:ss,
 * refreshed every second by a WinForms timer kept in the label's Tag. The text turns red while the
 * reader manager reports accidents and is black otherwise. The label's handle events start and
 * dispose the timer.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Zalledor.App.Attributes;

namespace Zalledor.App.Windows.Widgets
{
	[AllarenAppWindowExport, Guid("8672412B-0E71-47AF-984E-71B23A709D87")]
	[AllarenAppWindowExport(AllarenAppElementUsage.Widget)]
	class ClockWidgetDefinition : AllarenAppWindowDefinitionBase
	{
		#region Properties

		public override Guid GroupId => Guid.Empty;
		public override string Caption => Zalledor.ResourcesClasses.Names.Clock;
		public override float Order => 0F;
		public override ELMEVEX.App.Windows.AppWindowType WindowType => ELMEVEX.App.Windows.AppWindowType.Group;

		#endregion
		#region Methods

		public override Control CreateContent(AllarenAppWindowCreateArguments arguments)
		{
			// The interval is in milliseconds, so 1000 means one tick per second; the timer stays
			// disabled until the label's handle exists.
			var timer = new Timer { Interval = 1000 };
			var label = new Label
			{
				Tag = timer,
				AutoSize = false,
				TextAlign = ContentAlignment.MiddleCenter,
				Dock = DockStyle.Fill,
				Font = new Font("Verdana", 35.0F, FontStyle.Bold),
				Text = DateTime.Now.ToString("HH:mm:ss"),
			};
			// The colour is set once here so the first display is correct before the first tick.
			label.ForeColor = Modules.Reader.ReaderManager.HasAccidents ? Color.Red : Color.Black;
			label.HandleCreated += Label_HandleCreated;
			label.HandleDestroyed += Label_HandleDestroyed;
			timer.Tick += (s, e) =>
			{
				label.ForeColor = Modules.Reader.ReaderManager.HasAccidents ? Color.Red : Color.Black;
				label.Text = DateTime.Now.ToString("HH:mm:ss");
			};

			return label;
		}

		private void Label_HandleCreated(object sender, EventArgs e)
		{
			if (((sender as Control)?.Tag as Timer) is { } timer)
				timer.Enabled = true;
		}
		private void Label_HandleDestroyed(object sender, EventArgs e)
		{
			// Disposing stops the ticks, so the label is no longer updated after its handle is
			// gone.
			if (((sender as Control)?.Tag as Timer) is { } timer)
				timer.Dispose();
		}

		#endregion
	}
}
