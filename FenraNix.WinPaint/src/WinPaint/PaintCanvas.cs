/*
 * Renders a PaintControl's document and routes mouse, wheel and keyboard input to it. Each mouse
 * event converts the control point to a bitmap point with Owner.ControlPointToBitmapPoint and
 * hands it to a canvas mode: the built-in pan mode for the middle button, Owner.CanvasMode for the
 * left button. Keys are classified in OnPreviewKeyDown, then handled in order by built-in zoom,
 * scroll, delete and escape actions, by a bound command, or by the canvas mode. OnPaintBackground
 * draws the surround, checkerboard and border, and OnPaint draws the image, work layers, selection
 * and mode overlay on top. Mouse, wheel and command handling run inside a PaintUpdateSuspender on
 * Owner, the object NeedInvalidate passes to ObjectSuspender.ExecuteWhenRelease.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using FenraNix.ComponentModel;
using FenraNix.Drawing;
using FenraNix.Drawing.Filters;
using FenraNix.Utils;
using FenraNix.WinPaint.CanvasModes;
using FenraNix.WinPaint.CanvasModes.Custom;
using FenraNix.WinPaint.Commands;
using FenraNix.WinPaint.Resources;

namespace FenraNix.WinPaint
{
    class PaintCanvas : Control
    {
        /// <summary>
        /// Pan mode used for middle-button drags whatever Owner.CanvasMode is; created once in the
        /// constructor and bound to Owner.
        /// </summary>
        private CanvasModePan m_panMode;
        /// <summary>
        /// Context menu built on the first right-click and reused until
        /// NeedRecreateContextMenuStrip clears it.
        /// </summary>
        private ContextMenuStrip m_cms;

        public PaintControl Owner { get; private set; }


        public PaintCanvas(PaintControl control)
        {
            // UserPaint with AllPaintingInWmPaint and OptimizedDoubleBuffer paints background and
            // content in one buffered pass, and ResizeRedraw repaints the whole control on resize,
            // which the gradient over DisplayRectangle needs.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            DoubleBuffered = true;

            Owner = control;
            m_panMode = new CanvasModePan { Control = Owner };
        }

        /// <summary>
        /// Clears the cache so the next right-click in OnMouseUp rebuilds the menu from the current
        /// CommandManager.
        /// </summary>
        public void NeedRecreateContextMenuStrip()
        {
            m_cms = null;
        }

        /// <summary>
        /// Builds the right-click menu from command types looked up in Owner.CommandManager;
        /// AddMenuItem skips types that are not registered, so a submenu can end up empty. Returns
        /// null without an Owner, in which case OnMouseUp shows nothing and tries again on the next
        /// click.
        /// </summary>
        private ContextMenuStrip CreateContextMenuStrip()
        {
            if (Owner == null)
                return null;

            var menu = new UI.NavigatorMenu();

            AddMenuItem(menu, typeof(UndoCommand));
            AddMenuItem(menu, typeof(RedoCommand));
            menu.Items.AddSeparator();
            AddMenuItem(menu, typeof(CutCommand));
            AddMenuItem(menu, typeof(CopyCommand));
            AddMenuItem(menu, typeof(PasteCommand));
            menu.Items.AddSeparator();
            AddMenuItem(menu, typeof(ImportCommand));
            AddMenuItem(menu, typeof(ExportCommand));

            menu.Items.AddSeparator();
            {
                var m = menu.Items.Add(Names.Mode);
                AddMenuItem(m, typeof(SwitchToViewCommand));
                AddMenuItem(m, typeof(SwitchToSelectCommand));
                AddMenuItem(m, typeof(SwitchToColorPickerCommand));
                AddMenuItem(m, typeof(SwitchToDrawCommand));
            }
            {
                var m = menu.Items.Add(Names.DrawSettings);
                AddMenuItem(m, typeof(SwitchToPenCommand));
                AddMenuItem(m, typeof(SwitchToFillCommand));
                AddMenuItem(m, typeof(SwitchToLineCommand));
                AddMenuItem(m, typeof(SwitchToRectangleCommand));
                AddMenuItem(m, typeof(SwitchToEllipseCommand));
                AddMenuItem(m, typeof(SwitchToTextCommand));
                m.Items.AddSeparator();

                AddMenuItem(m, typeof(ChangeFontCommand));
                AddMenuItem(m, typeof(ChangeForeColorCommand));
                AddMenuItem(m, typeof(ChangeBackColorCommand));
                AddMenuItem(m, typeof(SwitchColorsCommand));

                AddMenuItem(m, typeof(ChangePenSizeCommand));
            }
            {
                var m = menu.Items.Add(Names.Zoom);
                AddMenuItem(m, typeof(ZoomInCommand));
                AddMenuItem(m, typeof(ZoomOutCommand));
                AddMenuItem(m, typeof(AutoZoomCommand));
            }
            menu.Items.AddSeparator();
            {
                var m = menu.Items.Add(Names.Effects);

                // Effects are discovered rather than listed: each registered command type for
                // which TypeUtils.GetGenericArguments finds an argument against EffectCommand<>
                // gets an item, nested by its filter type's namespace.
                foreach (Type t in Owner.CommandManager.CommandsTypes)
                {
                    var types = TypeUtils.GetGenericArguments(t, typeof(EffectCommand<>));
                    if (types.Length <= 0) continue;

                    var type = types[0];
                    // Namespaces below the IFilter<Rgb> namespace become nested submenus. For a
                    // filter in <filters>.A.B, tnm becomes "A.B" and the item lands in Effects > A
                    // > B, each level's text taken from the EffectsNames resource for that
                    // segment; filters in the filter namespace itself or outside it go straight
                    // under Effects.
                    var fnm = typeof(IFilter<Rgb>).Namespace;
                    var tnm = type.Namespace;

                    var im = m;

                    if (fnm != tnm && tnm.StartsWith(fnm + "."))
                    {
                        tnm = tnm.Remove(0, fnm.Length + 1);
                        foreach (var s in tnm.Split('.'))
                        {
                            var rname = UI.UIMemberDescriptor.GetResourceValue(typeof(EffectsNames), s);
                            bool found = false;

                            // An existing submenu with the same text is reused, so filters sharing
                            // a namespace share one submenu; otherwise a new one is added.
                            foreach (UI.NavigatorMenuItem i in im.Items)
                                if (i.Text == rname)
                                {
                                    im = i;
                                    found = true;
                                    break;
                                }

                            if (!found)
                                im = im.Items.Add(rname);
                        }
                    }

                    AddMenuItem(im, t);
                }
            }
            {
                var m = menu.Items.Add(Names.Selection);
                AddMenuItem(m, typeof(SelectAllCommand));
                AddMenuItem(m, typeof(ClearSelectionCommand));
                m.Items.AddSeparator();
                AddMenuItem(m, typeof(RectangleSelectCommand));
            }
            {
                var m = menu.Items.Add(Names.ImageLayer);
                AddMenuItem(m, typeof(FlipHorizontalCommand));
                AddMenuItem(m, typeof(FlipVerticalCommand));
                m.Items.AddSeparator();
                AddMenuItem(m, typeof(Rotate90Command));
                AddMenuItem(m, typeof(Rotate180Command));
                AddMenuItem(m, typeof(Rotate270Command));
                m.Items.AddSeparator();
                AddMenuItem(m, typeof(ChangeSizeCommand));
                AddMenuItem(m, typeof(CropToSelectionCommand));
            }

            return UI.MenuCreator.CreateContextMenuStrip(menu);
        }

        private void AddMenuItem(UI.NavigatorMenu menu, Type commandType)
        {
            AddMenuItem(menu.Items, commandType);
        }
        private void AddMenuItem(UI.NavigatorMenuItem menuItem, Type commandType)
        {
            AddMenuItem(menuItem.Items, commandType);
        }
        /// <summary>
        /// Adds one item for a registered command. Clicking runs the command against Owner; the
        /// update callback re-reads enabled state, text and icon from the command so the item
        /// tracks its current state. The shortcut shown is the first one registered for the type,
        /// or none.
        /// </summary>
        private void AddMenuItem(UI.NavigatorMenuItemCollection collection, Type commandType)
        {
            var cmd = Owner.CommandManager[commandType];
            if (cmd == null)
                return;

            collection.Add(cmd.GetText(Owner),
                            (s, e) =>
                            {
                                cmd.Execute(Owner);
                            },
                            i =>
                            {
                                i.Enabled = cmd.CanExecute(Owner);
                                i.Text = cmd.GetText(Owner);
                                i.Icon = cmd.GetIcon(Owner);
                            },
                            cmd.GetIcon(Owner),
                            Owner.CommandManager.GetCommandShortcuts(commandType).FirstOrDefault()
                          );
        }



        /// <summary>
        /// A null mode, or a mode returning no cursor, falls back to the default cursor.
        /// </summary>
        private void RefreshCursor(CanvasMode cm, PointF bP)
        {
            Cursor = cm?.GetCursor(bP) ?? Cursors.Default;
        }





        /// <summary>
        /// Sets the mode's cursor as soon as the pointer enters, before any move event, from the
        /// screen cursor position converted to client coordinates.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            RefreshCursor(Owner.CanvasMode, Owner.ControlPointToBitmapPoint(PointToClient(Cursor.Position)));

            base.OnMouseEnter(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            using (new PaintUpdateSuspender(Owner))
            {
                // Taking focus lets later key presses reach OnPreviewKeyDown and OnKeyDown.
                Focus();

                if (Owner.Document != null)
                {
                    var bP = Owner.ControlPointToBitmapPoint(e.Location);
                    CanvasMode m = null;

                    // Middle is tested as a flag, so middle together with other buttons still
                    // pans; left must be the only button. Any other combination leaves m null and
                    // only resets the cursor.
                    if ((e.Button & MouseButtons.Middle) == MouseButtons.Middle)
                        m = m_panMode;
                    else if (e.Button == MouseButtons.Left)
                        m = Owner.CanvasMode;

                    m?.OnMouseDown(bP);

                    Cursor = m?.GetCursor(bP) ?? Cursors.Default;
                }
            }

            base.OnMouseDown(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            using (new PaintUpdateSuspender(Owner))
            {
                if (Owner.Document != null)
                {
                    var bP = Owner.ControlPointToBitmapPoint(e.Location);

                    CanvasMode m = null;

                    // Same dispatch as OnMouseDown, except that moves with no button pressed also
                    // go to the current mode, so it sees hover positions.
                    if ((e.Button & MouseButtons.Middle) == MouseButtons.Middle)
                        m = m_panMode;
                    else if (e.Button == MouseButtons.Left || e.Button == MouseButtons.None)
                        m = Owner.CanvasMode;

                    m?.OnMouseMove(bP);

                    RefreshCursor(m, bP);
                }
            }

            base.OnMouseMove(e);
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Right-click opens the context menu and reaches no mode. It shows only once all
            // buttons are up and only when no ContextMenuStrip is assigned to the control, in
            // which case WinForms shows the assigned strip instead.
            if (e.Button == MouseButtons.Right)
            {
                if (Control.MouseButtons == MouseButtons.None && ContextMenuStrip == null)
                {
                    var cms = m_cms ?? (m_cms = CreateContextMenuStrip());

                    cms?.Show(PointToScreen(e.Location));
                }
            }
            else
            {
                using (new PaintUpdateSuspender(Owner))
                {
                    if (Owner.Document != null)
                    {
                        var bP = Owner.ControlPointToBitmapPoint(e.Location);

                        CanvasMode m = null;

                        // Here middle must be the only button released, unlike the flag test in
                        // down and move.
                        if (e.Button == MouseButtons.Middle)
                            m = m_panMode;
                        else if (e.Button == MouseButtons.Left)
                            m = Owner.CanvasMode;

                        m?.OnMouseUp(bP);

                        RefreshCursor(m, bP);
                    }
                }
            }

            base.OnMouseUp(e);
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Wheel zoom works while hovering or during a left drag; with other buttons held the
            // wheel is ignored.
            if (Control.MouseButtons == MouseButtons.None || Control.MouseButtons == MouseButtons.Left)
            {
                if (Owner.Document != null)
                {
                    var currentZoom = Owner.ViewSettings.Zoom;
                    // The next level is computed first and applied below only if it differs from
                    // currentZoom; an unchanged level skips all work.
                    var zoom = e.Delta > 0 ? Owner.ViewSettings.NextZoomIn() : Owner.ViewSettings.NextZoomOut();

                    if (zoom != currentZoom)
                    {
                        var mouseP = Owner.ControlPointToBitmapPoint(e.Location);
                        var center = new PointF(Owner.Document.Width / 2f, Owner.Document.Height / 2f);
                        // Offset is the mouse's distance from the document centre as a fraction of
                        // half the document size. For a 200x100 document with the mouse over
                        // bitmap point (150, 25), center is (100, 50) and offsetP is (0.5, -0.5).
                        // Only zooming in moves the view toward the mouse; zooming out keeps the
                        // current offset.
                        var offsetP = new PointF((mouseP.X - center.X) / center.X, (mouseP.Y - center.Y) / center.Y);

                        // Offset and Zoom change inside one suspender so the two updates are
                        // grouped.
                        using (new PaintUpdateSuspender(Owner))
                        {
                            if (e.Delta > 0)
                                Owner.ViewSettings.Offset = offsetP;

                            Owner.ViewSettings.Zoom = zoom;
                        }
                    }
                }
            }

            base.OnMouseWheel(e);
        }
        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            // Combining KeyCode and Modifiers gives one Keys value, such as Ctrl+Z, that matches
            // both the command lookup and the switch cases in OnKeyDown.
            var key = e.KeyCode | e.Modifiers;

            switch (key)
            {
                // Arrows, Escape, Delete and the zoom keys would otherwise be treated by WinForms
                // as navigation or dialog keys and never reach OnKeyDown.
                case Keys.Escape:
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                case Keys.Delete:
                case Keys.Add:
                case Keys.Subtract:
                case Keys.Oemplus:
                case Keys.OemMinus:
                    e.IsInputKey = true;
                    break;
            }
            // Any key bound to a command, and any key the current mode claims, is also marked as
            // an input key.
            if (!e.IsInputKey)
                e.IsInputKey = Owner.CommandManager[key] != null;

            if (Owner.CanvasMode != null && Owner.CanvasMode.OnPreviewKeyDown(key))
                e.IsInputKey = true;

            base.OnPreviewKeyDown(e);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Without a document every key goes straight to the base handler, so no command
            // shortcut runs from the canvas.
            if (Owner.Document == null)
            {
                base.OnKeyDown(e);
                return;
            }

            var key = e.KeyCode | e.Modifiers;
            var canvasRec = (RectangleF)Owner.GetCanvasRectangle();
            bool processed = false;

            // The switch handles the built-in keys; processed becomes true only in the default
            // branch, meaning the key still needs a handler. A bound command then takes it and
            // clears processed even when CanExecute is false, so the canvas mode only receives
            // keys with no command.
            switch (key)
            {
                case Keys.Add:
                case Keys.Oemplus:
                    Owner.ViewSettings.ZoomIn();
                    break;
                case Keys.Subtract:
                case Keys.OemMinus:
                    Owner.ViewSettings.ZoomOut();
                    break;

                case Keys.Up:
                    // Arrow keys shift Offset by 20 divided by the canvas dimension: on a canvas
                    // 400 pixels high, Up subtracts 0.05 from Offset.Y.
                    Owner.ViewSettings.Offset = new PointF(Owner.ViewSettings.Offset.X, Owner.ViewSettings.Offset.Y - (20f / canvasRec.Height));
                    break;
                case Keys.Down:
                    Owner.ViewSettings.Offset = new PointF(Owner.ViewSettings.Offset.X, Owner.ViewSettings.Offset.Y + (20f / canvasRec.Height));
                    break;
                case Keys.Left:
                    Owner.ViewSettings.Offset = new PointF(Owner.ViewSettings.Offset.X - (20f / canvasRec.Width), Owner.ViewSettings.Offset.Y);
                    break;
                case Keys.Right:
                    Owner.ViewSettings.Offset = new PointF(Owner.ViewSettings.Offset.X + (20f / canvasRec.Width), Owner.ViewSettings.Offset.Y);
                    break;

                // Delete discards a work layer if there is one; otherwise it cuts the selected
                // region.
                case Keys.Delete:
                    if (Owner.WorkLayer != null)
                        Owner.WorkLayer = null;
                    else
                        Owner.CutSelectedRegion();
                    break;

                // Escape calls CommitWorkLayer, whereas Delete sets WorkLayer to null.
                case Keys.Escape:
                    Owner.CommitWorkLayer();
                    break;

                default:
                    processed = true;
                    break;
            }
            if (processed)
            {
                var cmd = Owner.CommandManager[key];
                if (cmd != null)
                {
                    if (cmd.CanExecute(Owner))
                        using (new PaintUpdateSuspender(Owner))
                            cmd.Execute(Owner);

                    processed = false;
                }
            }
            if (processed && Owner.CanvasMode != null)
                using (new PaintUpdateSuspender(Owner))
                    Owner.CanvasMode.OnKeyDown(key);

            base.OnKeyDown(e);
        }
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Without an Owner, or with PaintMode.None, the default WinForms background is used.
            if (Owner == null || Owner.Mode == PaintMode.None)
            {
                base.OnPaintBackground(pevent);
                return;
            }

            // A vertical gradient (90 degrees) fills the whole control behind the canvas.
            using (var background = new LinearGradientBrush(DisplayRectangle, Color.FromArgb(197, 207, 223), Color.FromArgb(220, 229, 242), 90f))
            {
                pevent.Graphics.FillRectangle(background, DisplayRectangle);
            }

            // With no document only the gradient is drawn.
            if (Owner.Document == null)
                return;

            var canvas = Owner.GetCanvasRectangle();
            var bitmapControl = Owner.GetBitmapControlRectangle();
            // borderR starts one pixel above and left of the canvas; since DrawRectangle includes
            // the right and bottom edges, Width + 1 puts those lines just outside the canvas as
            // well.
            var borderR = new Rectangle(canvas.X - 1, canvas.Y - 1, canvas.Width + 1, canvas.Height + 1);
            var zoom = Owner.ViewSettings.Zoom;

            if (Owner.Document.SupportsAlphaChanel)
            {
                // Draw transparent background

                pevent.Graphics.SetClip(canvas);

                // Checkerboard of 8-pixel squares starting at the top-left of
                // GetBitmapControlRectangle, so the pattern moves with the image when panning; it
                // runs zoom pixels past the bottom and right, and the clip keeps it inside the
                // canvas. g flips per row so each row starts with the opposite colour.
                int size = 8;
                bool g = false;
                for (int y = bitmapControl.Top; y <= bitmapControl.Bottom + zoom; y += size)
                {
                    bool g1 = g;
                    for (int x = bitmapControl.Left; x <= bitmapControl.Right + zoom; x += size)
                    {
                        pevent.Graphics.FillRectangle(g1 ? Brushes.Silver : Brushes.White, x, y, size, size);
                        g1 = !g1;
                    }
                    g = !g;
                }

                pevent.Graphics.ResetClip();
            }
            else
            {
                // Draw opaque background

                using (Brush background = new SolidBrush(Color.FromArgb(181, 181, 181)))
                {
                    // Documents without alpha get a flat fill under the image instead of the
                    // checkerboard.
                    pevent.Graphics.FillRectangle(background, borderR);
                }
            }

            pevent.Graphics.DrawRectangle(Pens.Gray, borderR);
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            if (Owner == null || Owner.Document == null)
                return;

            var image = Owner.Document.Image;
            if (image == null)
                return;

            var cm = Owner.CanvasMode;
            var zoom = Owner.ViewSettings.Zoom;
            var canvas = Owner.GetCanvasRectangle();
            var v = Owner.GetBitmapView();
            var p = Owner.BitmapPointToControlPoint(new Point(v.X, v.Y));

            // Draw the actual image

            if (zoom < 2)
            {
                // Below 2x zoom the image is resampled with bicubic filtering.
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            }
            else
            {
                // From 2x up, nearest neighbour with a half-pixel offset draws each bitmap pixel
                // as a sharp block on the zoomed grid.
                e.Graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                e.Graphics.PixelOffsetMode = PixelOffsetMode.Half;
            }
            // An empty view draws no image or layers, but the selection and mode overlay are still
            // drawn.
            if (v.Width > 0 && v.Height > 0)
            {
                // drawClip is the canvas rectangle divided by zoom, because ScaleTransform
                // multiplies it back: a canvas of (40, 20, 800, 600) at zoom 2 gives (20, 10, 400,
                // 300), which lands on the canvas again. The whole image is stretched into it.
                var drawClip = new RectangleF(
                    canvas.X / zoom,
                    canvas.Y / zoom,
                    canvas.Width / zoom,
                    canvas.Height / zoom);

                // A work layer can hide the base image by clearing DrawImageBackground.
                if (Owner.WorkLayer == null || Owner.WorkLayer.DrawImageBackground)
                {
                    e.Graphics.ScaleTransform(zoom, zoom);
                    e.Graphics.DrawImage(image, drawClip);
                    e.Graphics.ResetTransform();
                }

                if (Owner.WorkLayer != null)
                {
                    foreach (var layer in Owner.WorkLayer.GetLayers())
                    {
                        // clipRec is the selection in control coordinates when the layer is
                        // clipped by selection, otherwise the canvas.
                        var clipRec = Owner.WorkLayer.ClipBySelection
                                ? Owner.BitmapRectangleToControlRectangle((RectangleF)Owner.SelectedRegion)
                                : canvas;
                        var joinR = Owner.BitmapRectangleToControlRectangle((RectangleF)layer.Rectangle);

                        layer.GetJoinRectangle(v);

                        // Scale divides by zoom, undone by the ScaleTransform below, as with
                        // drawClip.
                        var canvasDrawR = joinR.Scale(zoom);

                        // A layer wholly inside drawClip is drawn once. Otherwise it is drawn
                        // twice: faded outside clipRec, then at full strength inside it.
                        if (drawClip.Contains(canvasDrawR))
                        {
                            e.Graphics.ScaleTransform(zoom, zoom);
                            e.Graphics.DrawImage(layer.Image, canvasDrawR);
                            e.Graphics.ResetTransform();
                        }
                        else
                        {
                            // Excluding clipRec grown by one pixel on each side keeps the faded
                            // pass off the area the full-strength pass draws.
                            e.Graphics.ExcludeClip(new Rectangle(clipRec.X - 1, clipRec.Y - 1, clipRec.Width + 2, clipRec.Height + 2));

                            e.Graphics.ScaleTransform(zoom, zoom);

                            ColorMatrix matrix = new ColorMatrix();
                            // Matrix33 scales the alpha channel, so this pass is drawn at 15%
                            // opacity.
                            matrix.Matrix33 = 0.15f;
                            ImageAttributes attributes = new ImageAttributes();
                            attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                            e.Graphics.DrawImage(layer.Image, canvasDrawR.ToIntegerRectangle(), 0, 0, layer.Image.Width, layer.Image.Height, GraphicsUnit.Pixel, attributes);
                            attributes.Dispose();

                            e.Graphics.ResetTransform();
                            e.Graphics.ResetClip();
                            e.Graphics.SetClip(clipRec);

                            e.Graphics.ScaleTransform(zoom, zoom);
                            e.Graphics.DrawImage(layer.Image, canvasDrawR);
                            e.Graphics.ResetTransform();

                            e.Graphics.ResetClip();
                        }
                    }
                }
            }

            // Draw selection
            var sel = Owner.SelectedRegion;
            // An empty selection draws nothing; otherwise a dashed 1-pixel black outline is drawn
            // in control coordinates, with the mode overlay painted after it on top.
            if (!sel.IsEmpty)
            {
                Color borderC = Color.Black;
                RectangleF borderR = Owner.BitmapRectangleToControlRectangle((RectangleF)sel);

                using (Pen pen = new Pen(borderC, 1) { DashStyle = DashStyle.Dash })
                {
                    e.Graphics.DrawRectangle(pen, borderR.X, borderR.Y, borderR.Width, borderR.Height);
                }
            }

            // Draw current action
            if (cm != null)
                cm.Draw(e.Graphics, e.ClipRectangle, v);
        }


        /// <summary>
        /// Invalidate is handed to ObjectSuspender.ExecuteWhenRelease with Owner, the same object
        /// the suspenders in the input handlers wrap.
        /// </summary>
        internal void NeedInvalidate()
        {
            ObjectSuspender.ExecuteWhenRelease(Owner, Invalidate);
        }
    }
}
