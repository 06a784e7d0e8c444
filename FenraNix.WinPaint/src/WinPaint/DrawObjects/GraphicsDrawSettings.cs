/*
 * Gives GDI+ tools the pens and brushes for one Apply call, built on first use from the
 * PaintDrawSettings colors and pen size and cached under the name PropertyUtils.Name returns for
 * the property expression, so each property creates its object once. Fill and Font are read
 * straight through and never disposed here. Dispose releases every cached disposable and empties
 * the cache, so an instance must be disposed after drawing, as the graphics adapters do with
 * using.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Drawing;
using FenraNix.Utils;

namespace FenraNix.WinPaint.DrawObjects
{
    public class GraphicsDrawSettings : IDisposable
    {
        private readonly Dictionary<string, object> m_objects = new Dictionary<string, object>();
        private readonly PaintDrawSettings m_settings;

        public bool Fill { get { return m_settings.FillFigure; } }
        public Pen Pen { get { return GetOrCreate(this, x => x.Pen, delegate { return new Pen(m_settings.ForeColor, m_settings.PenSize); }); } }
        public Pen BackPen { get { return GetOrCreate(this, x => x.BackPen, delegate { return new Pen(m_settings.BackColor, m_settings.PenSize); }); } }
        public Brush Brush { get { return GetOrCreate(this, x => x.Brush, delegate { return new SolidBrush(m_settings.ForeColor); }); } }
        public Brush BackBrush { get { return GetOrCreate(this, x => x.BackBrush, delegate { return new SolidBrush(m_settings.BackColor); }); } }
        public Font Font { get { return m_settings.Font; } }

        public GraphicsDrawSettings(PaintDrawSettings settings)
        {
            Guard.ArgumentNotNull(settings, "settings");
            m_settings = settings;
        }

        private R GetOrCreate<T, R>(T thisObject, Expression<Func<T, R>> expression, Func<R> createFunction)
        {
            var name = PropertyUtils.Name(expression);
            object obj;
            m_objects.TryGetValue(name, out obj);

            // A missing key and a stored null both lead to creating and storing a new object.
            if (obj == null)
            {
                obj = createFunction();
                m_objects[name] = obj;
            }

            return (R)obj;
        }

        public void Dispose()
        {
            foreach (var o in m_objects)
                if (o.Value is IDisposable)
                    ((IDisposable)o.Value).Dispose();

            m_objects.Clear();
        }
    }
}
