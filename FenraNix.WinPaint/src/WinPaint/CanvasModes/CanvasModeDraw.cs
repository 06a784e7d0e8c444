/*
 * Turns mouse gestures on the canvas into drawing work layers. A press either starts a new shape,
 * grabs the current figure's rectangle to move it, or grabs one of its edges to resize it.
 * OnMouseDown picks the gesture and commits the previous layer when a new shape starts.
 * OnMouseMove refreshes the layer while the button is held, and OnMouseUp applies a resize and
 * commits free-form strokes. RefreshLayer is the single place that builds or updates the work
 * layer, and Draw and GetCursor read the press state kept in the fields.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using FenraNix.WinPaint.DrawObjects;
using FenraNix.WinPaint.Helpers;

namespace FenraNix.WinPaint.CanvasModes
{
    internal class CanvasModeDraw : CanvasMode
    {
        private Mode _mode;
        private bool _mouseDown;
        private PointF _start;
        private PointF _end;
        /// <summary>
        /// Rectangle location at the press; a move adds the whole drag offset to it rather than
        /// adding up per-event steps.
        /// </summary>
        private PointF _moveVector;
        private Point _resizeVector;
        /// <summary>
        /// Last hover hit test, kept so the canvas is invalidated only when the pointer enters a
        /// different region, and read by Draw to highlight the frame.
        /// </summary>
        private MoveResizeHelper.HitTestResult _lastMouseMoveHitTestResult;
        /// <summary>
        /// True when the press found no work layer; OnMouseUp uses it so only a text layer created
        /// by this gesture takes keyboard focus.
        /// </summary>
        private bool _workLayerWasNull;

        /// <summary>
        /// Narrows the base work layer to a drawing layer; any other layer type reads as null, so
        /// the figure helpers below then return empty values.
        /// </summary>
        public PaintWorkLayerDrawing WorkLayer
        {
            get
            {
                if (base.WorkLayer is PaintWorkLayerDrawing)
                    return (PaintWorkLayerDrawing)base.WorkLayer;
                return null;
            }
            set => base.WorkLayer = value;
        }

        #region Get

        private Point GetFigureStart()
        {
            return this.WorkLayer != null ? this.WorkLayer.DrawStart : Point.Empty;
        }
        private Point GetFigureEnd()
        {
            return this.WorkLayer != null ? this.WorkLayer.DrawEnd : Point.Empty;
        }
        private Rectangle GetFigureRectangle()
        {
            return this.WorkLayer != null ? this.WorkLayer.Rectangle : Rectangle.Empty;
        }
        private Rectangle GetFigureResizeRectangle()
        {
            return MoveResizeHelper.GetResizeRectangle(this.GetFigureRectangle(), this._start.ToIntegerPoint(), this._end.ToIntegerPoint(), this._resizeVector);
        }

        #endregion

        #region Events Handlers

        /// <summary>
        /// Classifies the press: inside the figure rectangle starts a move, on an edge starts a
        /// resize, and anywhere else, or with no figure, starts drawing.
        /// </summary>
        public override void OnMouseDown(PointF point)
        {
            this._mouseDown = true;
            this._start = point;
            this._end = point;
            this._workLayerWasNull = this.WorkLayer == null;

            var figureRectangle = this.GetFigureRectangle();
            if (!figureRectangle.IsEmpty)
            {
                if (MoveResizeHelper.MoveTest(figureRectangle, this._start))
                {
                    this._mode = Mode.Moving;
                    this._moveVector = figureRectangle.Location;
                }
                else
                {
                    this._resizeVector = MoveResizeHelper.ResizeVectorTest(figureRectangle, this._start, Zoom);
                    if (!this._resizeVector.IsEmpty)
                        this._mode = Mode.Resize;
                    else
                        this._mode = Mode.Drawing;
                }
            }
            else
                this._mode = Mode.Drawing;

            if (_mode == Mode.Drawing)
            {
                // A click away from an existing text layer only finishes that text; a new shape
                // waits for the next press.
                if (this.WorkLayer is PaintWorkLayerDrawingText)
                {
                    this._mouseDown = false;
                    this.Control.CommitWorkLayer();
                    return;
                }

                // The previous figure is committed before a new one starts, and _workLayerWasNull
                // is read again after the commit.
                this.Control.CommitWorkLayer();
                this._workLayerWasNull = this.WorkLayer == null;

                var drawObject = DrawSettings.DrawObject;
                if (drawObject.Mode == DrawObjectMode.FreeForm)
                    this.RefreshLayer(this._start.ToIntegerPoint(), this._end.ToIntegerPoint());
                else if (drawObject.Mode == DrawObjectMode.SinglePoint)
                {
                    // A single-point tool draws on a clone of the image, and only when the point
                    // lies in the affected region. The clone is then assigned back as the document
                    // image. The mode drops to None, so the following moves and the release do
                    // nothing more.
                    if (Control.AffectedRegion.Contains(this._start.ToIntegerPoint()))
                    {
                        var bitmap = (Bitmap)this.Document.Image.Clone();
                        ((DrawObjectSinglePoint)drawObject).Apply(this.DrawSettings, bitmap, this.Canvas.Owner.AffectedRegion, this._start.ToIntegerPoint());
                        this.Document.Image = bitmap;
                    }

                    this._mode = Mode.None;
                }
            }

            this.Canvas.NeedInvalidate();
        }
        public override void OnMouseMove(PointF point)
        {
            this._end = point;
            if (this._mouseDown)
            {
                var drawObject = this.DrawSettings.DrawObject;

                if (this._mode == Mode.Moving)
                {
                    // The figure is rebuilt from its start-to-end vector at the press location
                    // plus the drag. Example: a figure drawn from (50,40) to (10,20) has vector
                    // (-40,-20). If its rectangle sits at (10,20), a drag by (5,5) gives newStart
                    // (15,25)-(-40,-20) = (55,45) and newEnd (15,25).
                    var vector = this.GetFigureStart().ToVector(this.GetFigureEnd());

                    var newStart = this._start.ToVector(this._end).Add(this._moveVector).ToIntegerPoint();
                    // On each axis where the original vector is negative, the start is placed on the
                    // far edge, so the figure keeps its drawing direction.
                    newStart = newStart.Subtract(new Point(Math.Min(vector.X, 0), Math.Min(vector.Y, 0)));
                    var newEnd = newStart.Add(vector);

                    this.RefreshLayer(newStart, newEnd);
                }
                else if (this._mode == Mode.Drawing)
                {
                    // An existing figure is anchored at the layer's DrawStart, not at _start, so
                    // it keeps stretching from where it was begun.
                    if (this.WorkLayer != null && this.WorkLayer.DrawObject.Mode == DrawObjectMode.Figure)
                    {
                        // With Shift, a line snaps to horizontal or vertical when its shorter side
                        // is under half the longer one. Otherwise every figure gets equal sides,
                        // using the shorter one.
                        if (System.Windows.Forms.Control.ModifierKeys == Keys.Shift)
                        {
                            var start = this.WorkLayer.DrawStart;
                            var edge = start.ToVector(this._end.ToIntegerPoint());

                            var abs = new Point(Math.Abs(edge.X), Math.Abs(edge.Y));
                            var min = Math.Min(abs.X, abs.Y);
                            if (this.WorkLayer.DrawObject is LineFigure && min*2 < Math.Max(abs.X, abs.Y))
                            {
                                if (abs.X < abs.Y)
                                {
                                    min = abs.Y;
                                    edge.X = 0;
                                }
                                else
                                {
                                    min = abs.X;
                                    edge.Y = 0;
                                }
                            }

                            // Example: start (0,0) with pointer (30,-10) gives abs (30,10). A line
                            // ends at (30,0) because 20 < 30, while another figure ends at
                            // (10,-10). Math.Sign of a zeroed axis keeps that coordinate at the
                            // start.
                            var end = new Point(start.X + Math.Sign(edge.X)*min, start.Y + Math.Sign(edge.Y)*min);
                            this.RefreshLayer(start, end);
                        }
                        else
                            this.RefreshLayer(this.WorkLayer.DrawStart, this._end.ToIntegerPoint());
                    }
                    else
                        this.RefreshLayer(this._start.ToIntegerPoint(), this._end.ToIntegerPoint());

                    // Advancing _start makes the next refresh extend the stroke from its last
                    // point instead of from the press.
                    if (this.WorkLayer.DrawObject.Mode == DrawObjectMode.FreeForm)
                        this._start = this._end;
                }

                this.Canvas.NeedInvalidate();
            }
            else
            {
                var hitTest = MoveResizeHelper.HitTest(this.GetFigureRectangle(), point, Zoom);
                if (hitTest != this._lastMouseMoveHitTestResult)
                {
                    this._lastMouseMoveHitTestResult = hitTest;
                    this.Canvas.NeedInvalidate();
                }
            }
        }
        public override void OnMouseUp(PointF point)
        {
            if (!this._mouseDown)
                return;
            this._mouseDown = false;

            if (this._mode == Mode.Resize)
            {
                var drawObject = DrawSettings.DrawObject;
                var newRectangle = this.GetFigureResizeRectangle();
                var start = newRectangle.Location;
                // The rectangle covers both endpoints, so the far corner is Width-1 and Height-1
                // from the location. Example: location (10,20) with size 31x21 gives end (40,40).
                // The swaps below keep the original drawing direction on each axis.
                var end = start.Add(new Point(newRectangle.Width - 1, newRectangle.Height - 1));

                if (this.WorkLayer.DrawStart.X > this.WorkLayer.DrawEnd.X)
                {
                    var tmp = start.X;
                    start.X = end.X;
                    end.X = tmp;
                }

                if (this.WorkLayer.DrawStart.Y > this.WorkLayer.DrawEnd.Y)
                {
                    var tmp = start.Y;
                    start.Y = end.Y;
                    end.Y = tmp;
                }

                this.RefreshLayer(start, end);
            }
            // Free-form strokes are committed on release. Figures stay as an editable work layer
            // until a later press starts drawing and commits them.
            if (this._mode == Mode.Drawing && this.WorkLayer != null && this.WorkLayer.DrawObject.Mode == DrawObjectMode.FreeForm)
                this.Control.CommitWorkLayer();

            this._mode = Mode.None;
            if (this.WorkLayer is PaintWorkLayerDrawingText && this._workLayerWasNull)
                this.Canvas.Owner.TextBox.Focus();
            this.Canvas.NeedInvalidate();
        }

        public override bool OnPreviewKeyDown(Keys key)
        {
            return true;
        }
        public override bool OnKeyDown(Keys key)
        {
            this.Canvas.Owner.TextBox.Focus();
            return true;
        }

        #endregion

        /// <summary>
        /// Any layer other than free-form or text is discarded and rebuilt from start and end on
        /// every call; free-form and text layers are updated through Refresh. The new layer type
        /// follows the current draw object, and other object types throw NotSupportedException.
        /// </summary>
        private void RefreshLayer(Point start, Point end)
        {
            var settings = DrawSettings;
            var drawObject = settings.DrawObject;

            if (!(this.WorkLayer is PaintWorkLayerDrawingFreeForm) && !(this.WorkLayer is PaintWorkLayerDrawingText))
                this.WorkLayer = null;

            if (this.WorkLayer == null)
            {
                if (drawObject is DrawObjectFreeForm freeForm)
                    this.WorkLayer = new PaintWorkLayerDrawingFreeForm(settings, freeForm, Control.AffectedRegion, start, end);
                else if (drawObject is DrawObjectFigure figure)
                    this.WorkLayer = new PaintWorkLayerDrawingFigure(settings, figure, Control.AffectedRegion, start, end);
                else if (drawObject is DrawObjectText text)
                    this.WorkLayer = new PaintWorkLayerDrawingText(settings, text, Control.AffectedRegion, start, end, null);
                else
                    throw new NotSupportedException();
            }
            else
                this.WorkLayer.Refresh(start, end);
        }

        /// <summary>
        /// While the button is down, only moving and resizing set a cursor, so drawing returns
        /// null. With the button up, the cursor shows whether a press at this point would move the
        /// figure or which edge it would resize.
        /// </summary>
        public override Cursor GetCursor(PointF point)
        {
            var figureRectangle = this.GetFigureRectangle();

            Cursor cursor = null;
            if (this._mouseDown)
            {
                switch (this._mode)
                {
                    case Mode.Moving:
                        cursor = CursorHelper.MoveCursor;
                        break;
                    case Mode.Resize:
                        cursor = CursorHelper.GetResizeCursor(this._resizeVector);
                        break;
                }
            }
            else
            {
                if (MoveResizeHelper.MoveTest(figureRectangle, point))
                    cursor = CursorHelper.MoveCursor;
                else
                    cursor = CursorHelper.GetResizeCursor(MoveResizeHelper.ResizeVectorTest(figureRectangle, point, Zoom));
            }

            return cursor;
        }
        /// <summary>
        /// During a resize this reports the rectangle being dragged; an empty rectangle yields null
        /// for both values.
        /// </summary>
        public override void GetRegionInfo(out Point? location, out Size? size)
        {
            var rect = this._mouseDown && this._mode == Mode.Resize ? this.GetFigureResizeRectangle() : this.GetFigureRectangle();
            location = !rect.IsEmpty ? new Point?(rect.Location) : null;
            size = !rect.IsEmpty ? new Size?(rect.Size) : null;
        }

        public override void Draw(Graphics graphics, Rectangle controlRectangle, Rectangle bitmapRectangle)
        {
            // Only figure and text layers get a frame, highlighted while resizing or while
            // hovering over a resize edge.
            if (this.WorkLayer is PaintWorkLayerDrawingFigure || this.WorkLayer is PaintWorkLayerDrawingText)
            {
                var isResizeMode = this._mouseDown && this._mode == Mode.Resize;
                var isResized = isResizeMode
                               || (!this._mouseDown && this._lastMouseMoveHitTestResult == MoveResizeHelper.HitTestResult.Resize);
                var rect = !isResizeMode ? this.GetFigureRectangle() : this.GetFigureResizeRectangle();

                MoveResizeHelper.DrawResizeableRectangle(graphics, this.Canvas, rect, isResized);
            }
        }

        private enum Mode
        {
            None,
            Drawing,
            Moving,
            Resize,
        }
    }
}
