/*
 * A breadcrumb bar that lays items out from the end backward. It draws each caption with a
 * dropdown arrow, except on the last item, and raises an item's Click on left clicks. Changes to
 * the collection, to an item caption or to the control size rerun LogicLayout, which measures
 * captions and stores one rectangle per shown item in _positions; painting and hit testing read
 * only that list. BeginUpdate and EndUpdate nest, deferring layout until the outermost EndUpdate.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using FenraNix.UI.Controls;
using FenraNix.UI.Controls.Navigations;

namespace FenraNix.UI.WinForms.Controls.Navigations
{
	public class CrumbBar : Control, ICrumbBarControl
	{
		private class ItemCollection : FenraNix.Collections.ObjectModel.ListCollection<ICrumbBarItem>
		{
			private readonly CrumbBar _owner;

			internal ItemCollection(CrumbBar owner)
			{
				_owner = owner;
			}
			protected override void OnItemInserting(int index, ICrumbBarItem item)
			{
				base.OnItemInserting(index, item);

				// Only CrumbBarItem instances, as made by CreateItem, are accepted; any other
				// ICrumbBarItem throws ArgumentException.
				if (!(item is CrumbBarItem))
					throw new ArgumentException();
			}

			protected override void OnCollectionChanged()
			{
				_owner.OnCollectionChanged();
			}
		}
		private class CrumbBarItem : ICrumbBarItem
		{
			private string _caption;

			public event EventHandler Click;

			private CrumbBar Owner { get; }

			public string Caption
			{
				get => _caption ?? string.Empty;
				set
				{
					if (_caption != value)
					{
						_caption = value;
						// Layout reruns only when the item is currently in its owner's Items.
						Owner.OnItemChanged(this);
					}
				}
			}

			public CrumbBarItem(CrumbBar owner)
			{
				Owner = owner;
			}

			internal void OnClick()
			{
				Click?.Invoke(this, EventArgs.Empty);
			}
		}
		private class HitTestInfo
		{
			public CrumbBarItem Item { get; }
			public bool IsItemButton { get; }

			internal HitTestInfo(CrumbBarItem item, bool isItemButton)
			{
				Item = item;
				IsItemButton = isItemButton;
			}
		}

		private readonly ItemCollection _items;
		/// <summary>
		/// Holds rectangles for the items layout kept, in left-to-right order; items left out have
		/// no entry and can be neither drawn nor clicked.
		/// </summary>
		private readonly List<KeyValuePair<CrumbBarItem, Rectangle>> _positions = new();
		private int _suspended;
		private const int ButtonWidth = 15;

		public IControlVisualController VisualController { get; }

		public IList<ICrumbBarItem> Items => _items;
		private int ItemHeight => Height - Padding.Vertical - 1;

		public CrumbBar()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

			VisualController = new WinFormsControlInfo(this);
			_items = new ItemCollection(this);

			SizeChanged += (s, e) => LogicLayout();
			MouseEnter += (s, e) => Invalidate();
			MouseLeave += (s, e) => Invalidate();
			MouseMove += (s, e) =>
			{
				var hitTest = HitTest(e.Location);
				Cursor = hitTest.Item != null ? Cursors.Hand : Cursors.Default;
				Invalidate();
			};
			MouseClick += (s, e) =>
			{
				if (e.Button == MouseButtons.Left)
					HitTest(e.Location).Item?.OnClick();
			};
			// A second click in quick succession arrives as a double click, so handling it here
			// makes each click count.
			MouseDoubleClick += (s, e) =>
			{
				if (e.Button == MouseButtons.Left)
					HitTest(e.Location).Item?.OnClick();
			};
		}

		public ICrumbBarItem CreateItem() => new CrumbBarItem(this);

		private void OnCollectionChanged()
		{
			LogicLayout();
		}
		private void OnItemChanged(CrumbBarItem item)
		{
			if (Items.Contains(item))
				LogicLayout();
		}
		private void LogicLayout()
		{
			if (_suspended > 0 || IsDisposed)
				return;

			_positions.Clear();

			// One ButtonWidth is held back beyond padding; for example, Width 300 with no padding
			// leaves 285 for captions.
			var width = Width - Padding.Horizontal - ButtonWidth;
			if (width == 0)
				return;

			using var stringFormat = GetStringFormat();
			using var graphics = CreateGraphics();

			// Measure
			var items = new List<Tuple<CrumbBarItem, Size>>();
			// Measuring from the last item backward lets the nearest crumbs take the space first.
			foreach (var item in Items.Reverse().Cast<CrumbBarItem>())
			{
				var itemSize = graphics.MeasureString(item.Caption, Font, width, stringFormat);
				// For example, a non-last caption measured 60.4 wide gives 60.4 + 5 + 15 = 80.
				var itemWidth = (int)(itemSize.Width + 5 + (HasChildButton(item) ? ButtonWidth : 0));

				// The first earlier item that does not fit collapses to an arrow-only ButtonWidth
				// slot and ends the walk, which hides all items before it; the last item is
				// instead clamped to the remaining width.
				if (item != Items.Last() && itemWidth > width) // Last should be always visible
				{
					items.Add(Tuple.Create(item, new Size(ButtonWidth, ItemHeight)));
					break;
				}

				itemWidth = Math.Min(itemWidth, width);
				items.Add(Tuple.Create(item, new Size(itemWidth, ItemHeight)));
				width -= itemWidth;
				if (width == 0)
					break;
			}

			// Prepary locations
			var left = Padding.Left;
			// Reversing restores the original order; for example, widths 15, 80 and 120 with no
			// padding start at x 0, 15 and 95.
			foreach (var (item, size) in items.AsEnumerable().Reverse())
			{
				_positions.Add(new KeyValuePair<CrumbBarItem, Rectangle>(item, new Rectangle(left, Padding.Top, size.Width, size.Height)));
				left += size.Width;
			}

			Invalidate();
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			return new Size(proposedSize.Width, (int)Font.GetHeight() + 8);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			e.Graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;

			// Hover is taken from the live cursor position, so a repaint after MouseLeave shows no
			// highlight.
			var mouseFormPosition = PointToClient(Cursor.Position);
			var hitTest = HitTest(mouseFormPosition);

			using var stringFormat = GetStringFormat();
			using var defaultForeBrush = new SolidBrush(ForeColor);
			using var overBackBrush = new SolidBrush(Color.FromArgb(229, 243, 251));
			using var overButtonPen = new Pen(Color.FromArgb(112, 192, 231));
			using var buttonPen = new Pen(Color.FromArgb(128, 128, 128));
			foreach (var item in _positions)
			{
				var hasButton = HasChildButton(item.Key);
				var isItemMouseOver = hitTest.Item == item.Key;
				var isButtonMouseOver = isItemMouseOver && hitTest.IsItemButton;

				var bounds = item.Value;
				var buttonX = item.Value.Right - ButtonWidth;
				// A collapsed 15-pixel slot with a button leaves zero text width, so only its
				// arrow is drawn.
				var textBounds = new Rectangle(item.Value.X + 2, item.Value.Y, hasButton ? bounds.Width - ButtonWidth : bounds.Width, item.Value.Height);

				if (isItemMouseOver)
				{
					e.Graphics.FillRectangle(overBackBrush, item.Value);
					e.Graphics.DrawRectangle(overButtonPen, item.Value);
				}
				if (textBounds.Width > 0)
					e.Graphics.DrawString(item.Key.Caption, Font, defaultForeBrush, textBounds, stringFormat);
				if (hasButton)
					DrawArrow(e.Graphics, buttonPen, buttonX, isItemMouseOver);
			}
		}
		private void DrawArrow(Graphics graphics, Pen buttonPen, int x, bool mouseOver)
		{
			// Four lines of length 7, 5, 3 and 1, each one pixel right and down from the last,
			// form a right-pointing arrow when vertical and a downward one on hover.
			var arrowPositionX = x + (mouseOver ? 4 : 6);
			var arrowPositionY = Padding.Top + (ItemHeight / 2) - (mouseOver ? 1 : 3);

			for (var i = 7; i > 0; i -= 2)
			{
				graphics.DrawLine(buttonPen, arrowPositionX, arrowPositionY, mouseOver ? arrowPositionX + i : arrowPositionX, mouseOver ? arrowPositionY : arrowPositionY + i); arrowPositionY++; arrowPositionX++;
			}
		}
		private StringFormat GetStringFormat()
		{
			return new StringFormat(StringFormat.GenericDefault) { LineAlignment = StringAlignment.Center, Trimming = StringTrimming.EllipsisCharacter };
		}

		private HitTestInfo HitTest(Point location)
		{
			CrumbBarItem item = null;
			var isItemButton = false;

			foreach (var pair in _positions)
			{
				if (pair.Value.Contains(location))
				{
					item = pair.Key;
					// A point counts as on the arrow when it falls in the rightmost ButtonWidth
					// pixels of an item that has one.
					isItemButton = HasChildButton(pair.Key) && location.X > pair.Value.Right - ButtonWidth;
					break;
				}
			}

			return new HitTestInfo(item, isItemButton);
		}
		private bool HasChildButton(CrumbBarItem item)
		{
			// Every item but the last carries an arrow.
			return Items.Count > 0 && Items.LastOrDefault() != item;
		}

		public void BeginUpdate()
		{
			_suspended++;
		}
		public void EndUpdate()
		{
			// Layout runs only when the outermost EndUpdate brings the counter back to zero.
			if (--_suspended == 0)
				LogicLayout();
		}
	}
}
