/*
 * A panel that paints its own one-pixel border on any combination of edges, chosen by the
 * FrameControlEdge flags. CanDrawSite tests each edge flag, and three places use that test and
 * must agree. DisplayRectangle shrinks the content area by one pixel per drawn edge.
 * GetPreferredSize grows the size by the same amounts. OnPaint fills the background and draws the
 * lines. ShowBorder is a shortcut that maps to All or None.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Panels;
using FenraNix.UI.WinForms;
using FenraNix.UI.WinForms.Controls;
using FenraNix.UI.WinForms.Controls.Panels;

namespace FenraNix.UI.DevForms.Controls.Panels
{
	internal class DvFrameControl : XtraPanel, IFrameControl
	{
		// Fields

		private readonly IControlVisualController _controlInfo;

		/// <summary>
		/// The starting value matches the DefaultValue attribute on BorderColor, so the designer
		/// does not serialize it while unchanged.
		/// </summary>
		private Color _borderColor = Color.Silver;
		private FrameControlEdge _FrameControlEdge = FrameControlEdge.All;


		// Ctor

		public DvFrameControl()
		{
			// ResizeRedraw repaints the whole control on every resize, since the right and bottom
			// lines move with the size.
			this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);

			DevFormsStyleController.Register(this);
			this._controlInfo = new WinFormsControlInfo(this);
		}


		// Properties

		public object Content { get => this.Controls.GetContentFormControlCollection(); set => this.Controls.SetContentFormControlCollection(value); }

		public IControlVisualController VisualController => this._controlInfo;

		/// <summary>
		/// Turning the border on restores all four edges, not a partial set chosen earlier. Reading
		/// it returns true for any non-empty edge set.
		/// </summary>
		public bool ShowBorder { get => this.FrameControlEdge != FrameControlEdge.None; set { if (this.ShowBorder != value) this.FrameControlEdge = value ? FrameControlEdge.All : FrameControlEdge.None; } }
		[DefaultValue(typeof(Color), "Silver")]
		public Color BorderColor
		{
			get => this._borderColor;
			set
			{
				if (this._borderColor != value)
				{
					this._borderColor = value;
					// Before the handle exists there is nothing to repaint; the first paint reads
					// the new colour.
					if (this.IsHandleCreated)
						this.Invalidate();
				}
			}
		}
		[DefaultValue(FrameControlEdge.All)]
		public FrameControlEdge FrameControlEdge
		{
			get => this._FrameControlEdge;
			set
			{
				if (this._FrameControlEdge != value)
				{
					this._FrameControlEdge = value;
					if (this.IsHandleCreated)
					{
						// Layout runs again because DisplayRectangle depends on the edges, so
						// docked children move in or out by a pixel.
						this.PerformLayout();
						this.Invalidate();
					}
				}
			}
		}
		public override Rectangle DisplayRectangle
		{
			get
			{
				// Each drawn edge takes one pixel. With Top|Left on a 100x50 base rectangle, the
				// result is X=1, Y=1, Width 99, Height 49.
				var heightTop = this.CanDrawSite(FrameControlEdge.Top) ? 1 : 0;
				var heightBottom = this.CanDrawSite(FrameControlEdge.Bottom) ? 1 : 0;
				var heightLeft = this.CanDrawSite(FrameControlEdge.Left) ? 1 : 0;
				var heightRight = this.CanDrawSite(FrameControlEdge.Right) ? 1 : 0;

				var display = base.DisplayRectangle;
				display.X += heightLeft;
				display.Y += heightTop;
				display.Width -= (heightLeft + heightRight);
				display.Height -= (heightTop + heightBottom);
				return display;
			}
		}


		// Methods

		public override Size GetPreferredSize(Size proposedSize)
		{
			var ret = base.GetPreferredSize(proposedSize);
			if (this.CanDrawSite(FrameControlEdge.Top))
				ret.Height += 1;
			if (this.CanDrawSite(FrameControlEdge.Bottom))
				ret.Height += 1;
			if (this.CanDrawSite(FrameControlEdge.Left))
				ret.Width += 1;
			if (this.CanDrawSite(FrameControlEdge.Right))
				ret.Width += 1;

			return ret;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			using (var pen = new Pen(this.BorderColor))
			using (Brush brush = new SolidBrush(this.BackColor))
			{
				// Width-1 and Height-1 put Right and Bottom on the last pixel column and row, so
				// lines drawn there stay inside the control.
				var rect = new Rectangle(0, 0, this.Width - 1, this.Height - 1);
				e.Graphics.FillRectangle(brush, rect);

				if (CanDrawSite(FrameControlEdge.Top))
					e.Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Right, rect.Top);
				if (CanDrawSite(FrameControlEdge.Bottom))
					e.Graphics.DrawLine(pen, rect.Left, rect.Bottom, rect.Right, rect.Bottom);
				if (CanDrawSite(FrameControlEdge.Left))
					e.Graphics.DrawLine(pen, rect.Left, rect.Top, rect.Left, rect.Bottom);
				if (CanDrawSite(FrameControlEdge.Right))
					e.Graphics.DrawLine(pen, rect.Right, rect.Top, rect.Right, rect.Bottom);
			}
		}

		private bool CanDrawSite(FrameControlEdge site)
		{
			// True only if every bit of site is set; for a single-edge flag this means that edge
			// is included.
			return (this.FrameControlEdge & site) == site;
		}


		// IControlWithLayoutSuspend

		void IControlWithLayoutSuspend.SuspendLayout()
		{
			this.SuspendLayout();
		}
		void IControlWithLayoutSuspend.ResumeLayout(bool performLayout)
		{
			this.ResumeLayout(performLayout);
		}
	}
}
