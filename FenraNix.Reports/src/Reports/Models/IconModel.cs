/*
 * Holds a named icon image, exposing it as an Image for the UI and as PNG bytes for data
 * serialization, and reports a missing image as a validation error.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.Serialization;
using FenraNix.ComponentModel.DataAnnotations;
using FenraNix.UI.Annotations;
using FenraNix.UI.Components;
using FenraNix.Utils;

namespace FenraNix.Reports.Models
{
	[DefaultProperty(nameof(Name))]
	public class IconModel : BaseModel
	{
		private string _name;
		[UILayout(19, Row = 0)]
		[UIString(MaximumLength = 64)]
		[Identifier]
		[UIListColumn(22, ColumnType = UIListColumnType.Text)]
		public virtual string Name
		{
			get => _name;
			set => SetValue(ref _name, value.ToIdentifier());
		}

		/// <summary>
		/// Bitmap carries IgnoreDataMember, so serializers that honor that attribute carry the
		/// picture only through BitmapData.
		/// </summary>
		private Image _bitmap;
		[UILayout(30, Row = 1)]
		[UIListColumn(31, ColumnType = UIListColumnType.Image)]
		[IgnoreDataMember]
		public Image Bitmap
		{
			get => _bitmap;
			set => SetValue(ref _bitmap, value);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public byte[] BitmapData
		{
			// Each read encodes the current image to PNG again and returns a new array; no image
			// gives null.
			get
			{
				if (Bitmap == null)
					return null;

				using (var stream = new System.IO.MemoryStream())
				{
					Bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
					return stream.ToArray();
				}
			}
			set
			{
				if (value == null)
					Bitmap = null;
				else
				{
					// The decoded image is copied into a new Bitmap before the stream is disposed,
					// because a GDI+ Bitmap built on a stream needs that stream for its whole
					// lifetime.
					using (var stream = new System.IO.MemoryStream(value))
					using (var image = new Bitmap(stream))
						Bitmap = new Bitmap(image);

					// The tag takes whatever Name holds at this moment; assigning Name later does
					// not update it.
					Bitmap.Tag = Name;
				}
			}
		}

		public override void Validate(DataStateBuilder stateBuilder)
		{
			base.Validate(stateBuilder);

			if (Bitmap == null)
				stateBuilder.Add(nameof(Bitmap), message: "Image is required");
		}
		/// <summary>
		/// Returns Name as is, so it may be null.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
