using System;
using System.Drawing;
using FenraNix.ComponentModel;

namespace FenraNix.WinPaint
{
    /// <summary>
    /// The edited image and its selected region. Every change of the image goes through
    /// ExecuteOperation, which records it for Undo and Redo together with the region.
    /// </summary>
    public class PaintDocument : IDisposable
    {
        private readonly UndoRedoManager m_undoRedoManager = new UndoRedoManager();
        private Bitmap m_image;
        private Rectangle m_selectedRegion;

        public event EventHandler Changed;

        public bool IsReadOnly { get; }
        /// <summary>
        /// Setting an image is an undoable operation that keeps the selected region.
        /// </summary>
        public Bitmap Image
        {
            get => m_image;
            set => ExecuteOperation(value, m_selectedRegion, null);
        }
        public Size Size => m_image.Size;
        public int Width => m_image.Width;
        public int Height => m_image.Height;
        public bool SupportsAlphaChanel => System.Drawing.Image.IsAlphaPixelFormat(m_image.PixelFormat);
        public Rectangle SelectedRegion
        {
            get => m_selectedRegion;
            set
            {
                m_selectedRegion = value;
                OnChanged();
            }
        }

        public bool CanUndo => m_undoRedoManager.CanUndo;
        public bool CanRedo => m_undoRedoManager.CanRedo;

        public PaintDocument(Bitmap image) : this(image, false)
        {
        }
        public PaintDocument(Bitmap image, bool isReadOnly)
        {
            m_image = image ?? throw new ArgumentNullException(nameof(image));
            IsReadOnly = isReadOnly;

            m_undoRedoManager.TryAddWatch(this);
        }

        /// <summary>
        /// Replaces the image and the selected region in one undoable step named name. A null
        /// image keeps the current one, so only the region changes.
        /// </summary>
        public void ExecuteOperation(Bitmap image, Rectangle selectedRegion, string name)
        {
            image = image ?? m_image;

            UndoRedoManager.RegisterAction(new Operation(this, m_image, m_selectedRegion, image, selectedRegion, name));
            SetState(image, selectedRegion);
        }
        public void Undo()
        {
            m_undoRedoManager.Undo();
        }
        public void Redo()
        {
            m_undoRedoManager.Redo();
        }

        private void SetState(Bitmap image, Rectangle selectedRegion)
        {
            m_image = image;
            m_selectedRegion = selectedRegion;
            OnChanged();
        }
        private void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Dispose()
        {
            m_undoRedoManager.Dispose();
        }

        /// <summary>
        /// The change from one image and region to another; its opposite changes them back.
        /// </summary>
        private sealed class Operation : UndoRedoOperation
        {
            private readonly PaintDocument m_document;
            private readonly Bitmap m_fromImage;
            private readonly Rectangle m_fromRegion;
            private readonly Bitmap m_toImage;
            private readonly Rectangle m_toRegion;

            public string Name { get; }

            public Operation(PaintDocument document, Bitmap fromImage, Rectangle fromRegion, Bitmap toImage, Rectangle toRegion, string name) : base(document)
            {
                m_document = document;
                m_fromImage = fromImage;
                m_fromRegion = fromRegion;
                m_toImage = toImage;
                m_toRegion = toRegion;
                Name = name;
            }

            protected override void Execute()
            {
                m_document.SetState(m_toImage, m_toRegion);
            }
            protected override UndoRedoOperation CreateOposite()
            {
                return new Operation(m_document, m_toImage, m_toRegion, m_fromImage, m_fromRegion, Name);
            }
        }
    }
}
