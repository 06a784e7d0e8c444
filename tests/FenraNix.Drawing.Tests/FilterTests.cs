/*
 * Unit tests for the FenraNix image filters. Each runs on a tiny in-memory bitmap whose pixel
 * values are chosen so the expected output can be worked out by hand. Make builds a grey RGB
 * bitmap from a function of x and y, Apply changes it in place, and the tests read single pixels
 * back through the indexers. Later tests cover the System.Drawing bitmap bridge, views that share
 * memory with their source, and colour-space round trips. Test parallelization is switched off for
 * the whole assembly by the attribute above the namespace.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using FenraNix.Drawing;
using FenraNix.Drawing.Filters;
using FenraNix.Drawing.Filters.Binarization;
using FenraNix.Drawing.Filters.Common;
using FenraNix.Drawing.Filters.Histogram;
using FenraNix.Drawing.Filters.Merge;
using FenraNix.Drawing.Filters.Morphology;
using FenraNix.Drawing.Filters.Noise;
using FenraNix.Drawing.Filters.Paint;
using FenraNix.Drawing.Filters.Smoothing;
using FenraNix.Drawing.Filters.Transform;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FenraNix.Drawing.Tests
{
    public class FilterTests
    {
        /// <summary>
        /// Sets red, green and blue to the same value, so every pixel starts grey; the caller
        /// disposes the bitmap.
        /// </summary>
        internal static BitmapRgb Make(int width, int height, Func<int, int, int> gray)
        {
            var bitmap = new BitmapRgb(width, height);
            bitmap.Process((ref Rgb px, int x, int y) => { var v = gray(x, y); px = new Rgb(v, v, v); });
            return bitmap;
        }
        private static readonly Rgb Black = RgbColors.Black, White = RgbColors.White;

        [Fact]
        public void Binarization_thresholds()
        {
            using (var b = Make(2, 1, (x, y) => 128 + x))
            {
                // With the default threshold, 128 turns black and 129 white.
                new ThresholdBinarization().Apply(b);
                Assert.Equal(new[] { Black, White }, new[] { b[0], b[1] });
            }
            using (var b = Make(4, 1, (x, y) => new[] { 75, 76, 153, 154 }[x]))
            {
                // 76 to 153 become black, while 75 below that range and 154 above it become white.
                new DoubleThresholdBinarization().Apply(b);
                Assert.Equal(new[] { White, Black, Black, White }, new[] { b[0], b[1], b[2], b[3] });
            }
            using (var b = Make(4, 1, (x, y) => x < 2 ? 40 : 200))
            {
                // Otsu's threshold falls between the two levels 40 and 200.
                new OtsuBinarization().Apply(b);
                Assert.Equal(new[] { Black, Black, White, White }, new[] { b[0], b[1], b[2], b[3] });
            }
            // Local midpoint of a window reaching 3 back and 2 forward; a uniform window is "at or below".
            using (var b = Make(8, 1, (x, y) => x < 4 ? 0 : 255))
            {
                // For x = 7 the window clips to x 4..7, all 255, so it is uniform and turns black;
                // the window for x = 6 still reaches the 0 at x = 3, and 255 lies above the
                // midpoint, so that pixel turns white.
                new BernsenBinarization().Apply(b);
                Assert.Equal(new[] { Black, Black, Black, Black, White, White, White, Black }, new[] { b[0], b[1], b[2], b[3], b[4], b[5], b[6], b[7] });
            }
        }

        [Fact]
        public void Morphology_reads_a_copy_and_keeps_the_border()
        {
            using (var b = Make(7, 7, (x, y) => x == 1 && y == 1 ? 0 : 255))
            {
                // The black pixel at (1,1) spreads to its side neighbours but not to the diagonal
                // (2,2); (0,1) lies on the border and stays white.
                new Erosion().Apply(b);
                Assert.Equal(Black, b[2, 1]);
                Assert.Equal(Black, b[1, 2]);
                Assert.Equal(White, b[2, 2]);
                Assert.Equal(White, b[0, 1]);
            }
            using (var b = Make(7, 7, (x, y) => x == 3 && y == 3 ? 255 : 0))
            {
                // Dilation likewise widens the white pixel only to its side neighbours.
                new Dilitation().Apply(b);
                Assert.Equal(White, b[3, 2]);
                Assert.Equal(Black, b[2, 2]);
            }
            using (var b = Make(7, 7, (x, y) => x == 3 && y == 3 ? 255 : 0))
            {
                // Opening erodes first, so the lone white pixel is gone before dilation could
                // restore it.
                new Opening().Apply(b);
                Assert.Equal(Black, b[3, 3]);
            }
            // Both an element of 16 values and one holding a 2 are rejected.
            Assert.Throws<ArgumentException>(() => new StructuralElement(new short[16]));
            Assert.Throws<ArgumentException>(() => new StructuralElement(new short[] { 0, 0, 0, 0, 2, 0, 0, 0, 0 }));
        }

        [Fact]
        public void Histogram_and_contrast_lookup_tables()
        {
            using (var b = Make(2, 1, (x, y) => x == 0 ? 50 : 150))
            {
                // The range 50..150 is stretched to the full 0..255.
                new HistogramStretch().Apply(b);
                Assert.Equal(0, b[0].Red);
                Assert.Equal(255, b[1].Blue);
            }
            using (var b = Make(2, 1, (x, y) => x == 0 ? 10 : 20))
            {
                // With two equally frequent levels, the lower goes to 0 and the upper to 255.
                new HistogramEqualization().Apply(b);
                Assert.Equal(new[] { Black, White }, new[] { b[0], b[1] });
            }
            using (var b = Make(2, 1, (x, y) => 77))
            {
                // A single level has nothing to spread, so it keeps its value.
                new HistogramEqualization().Apply(b);
                Assert.Equal(new Rgb(77, 77, 77), b[1]);
            }
            using (var b = Make(2, 1, (x, y) => x == 0 ? 0 : 255))
            {
                // Contrast 60 pulls the extremes 0 and 255 in to 97 and 157.
                new Contrast(60).Apply(b);
                Assert.Equal(new Rgb(97, 97, 97), b[0]);
                Assert.Equal(new Rgb(157, 157, 157), b[1]);
            }
        }

        [Fact]
        public void Merge_filters_combine_pixel_pairs()
        {
            using (var a = Make(1, 1, (x, y) => 200))
            using (var m = Make(1, 1, (x, y) => 100))
            {
                // Addition wraps: 200 + 100 = 300, and 300 - 256 = 44.
                new ModuloMerge { Mode = MergeMode.Addition }.Apply(a, m);
                Assert.Equal(new Rgb(44, 44, 44), a[0]);
                // Subtraction clamps: 44 - 100 falls below 0 and gives black.
                new MinMaxMerge { Mode = MergeMode.Subtraction }.Apply(a, m);
                Assert.Equal(Black, a[0]);
            }
            using (var a = Make(2, 1, (x, y) => 10))
            using (var m = Make(2, 1, (x, y) => x == 0 ? 255 : 30))
            {
                // Where the mask is white the pixel keeps its 10; where the mask is 30 the result
                // is 30.
                new MaskMerge().Apply(a, m);
                Assert.Equal(new[] { new Rgb(10, 10, 10), new Rgb(30, 30, 30) }, new[] { a[0], a[1] });
            }
            // Bitmaps of different sizes make Differences throw.
            using (var a = Make(2, 1, (x, y) => 10))
            using (var m = Make(1, 1, (x, y) => 10))
                Assert.Throws<InvalidOperationException>(() => new Differences().Apply(a, m));
        }

        [Fact]
        public void Noise_stays_within_its_bounds()
        {
            using (var b = Make(16, 16, (x, y) => 100))
            {
                // With probability 1 every pixel is changed; level 10 keeps 100 within 90 to 109,
                // and all three channels get the same change.
                new UniformlyDistributedNoise { Probability = 1, Level = 10 }.Apply(b);
                b.Process((ref Rgb px) =>
                {
                    Assert.InRange(px.Red, 90, 109);
                    Assert.True(px.Red == px.Green && px.Green == px.Blue);
                });
            }
            using (var b = Make(16, 16, (x, y) => 100))
            {
                // Each pixel becomes pure white or pure black.
                new SaltAndPepperNoise { Probability = 1 }.Apply(b);
                b.Process((ref Rgb px) => Assert.True(px.IsWhite || px.IsBlack));
            }
        }

        [Fact]
        public void Smoothing_windows_are_clipped_to_the_image()
        {
            using (var b = Make(5, 5, (x, y) => x == 0 && y == 0 ? 255 : 0))
            {
                // The corner window is clipped, and the single white pixel is outnumbered, so the
                // median is black.
                new MedianSmoothing().Apply(b);
                Assert.Equal(Black, b[0, 0]);
            }
            using (var b = Make(3, 3, (x, y) => x == 1 && y == 1 ? 90 : 0))
            {
                new MovingAverageSmoothing().Apply(b);
                // At the corner the clipped window holds 4 pixels: 90 / 4 = 22.5, stored as 22.
                Assert.Equal(22, b[0, 0].Red);
                // At the centre the full window of 9 pixels gives 90 / 9 = 10.
                Assert.Equal(10, b[1, 1].Red);
            }
        }

        [Fact]
        public void Transforms_move_pixels()
        {
            using (var b = Make(3, 1, (x, y) => x * 10))
            {
                new FlipHorizontal().Apply(b);
                Assert.Equal(new byte[] { 20, 10, 0 }, new[] { b[0].Red, b[1].Red, b[2].Red });
            }
            using (var b = Make(1, 3, (x, y) => y * 10))
            {
                new FlipVertical().Apply(b);
                Assert.Equal(20, b[0].Red);
            }
            using (var b = Make(4, 1, (x, y) => x))
            {
                // A shift of 0.5 rotates the row by half its width of 4, that is 2 pixels,
                // wrapping pixels that leave one edge around to the other.
                new Shift(0.5f, 0).Apply(b);
                Assert.Equal(new byte[] { 2, 3, 0, 1 }, new[] { b[0].Red, b[1].Red, b[2].Red, b[3].Red });
            }
            // A shift above 1 is clamped to 1.
            Assert.Equal(1, new Shift(2, 0).ShiftX);
        }

        [Fact]
        public void Paint_primitives_draw_into_the_bitmap()
        {
            var red = RgbColors.Red;
            using (var b = Make(7, 7, (x, y) => 255))
            {
                // The corners may come in either order; the pen draws the outline in black, the
                // inside is filled red, and (0,0) outside stays white.
                new DrawRectangle { StartPoint = new Vector(5, 5), EndPoint = new Vector(1, 1), PenColor = Black, FillColor = red }.Apply(b);
                Assert.Equal(new[] { Black, red, Black, White }, new[] { b[1, 1], b[3, 3], b[5, 3], b[0, 0] });

                // A rectangle from (0,0) to (1,1) drawn with pen size 1 paints (1,1) red.
                new DrawRectangle { StartPoint = new Vector(0, 0), EndPoint = new Vector(1, 1), PenColor = red, PenSize = 1 }.Apply(b);
                Assert.Equal(red, b[1, 1]);

                // The last point lies far outside the image and the drawing is clipped; the lines
                // along y = 6 and x = 6 turn red, while (5,5) keeps the black of the first
                // outline.
                new DrawPolygonal { Points = new[] { new Vector(0, 6), new Vector(6, 6), new Vector(6, 0), new Vector(20, -20) }, PenColor = red }.Apply(b);
                Assert.Equal(new[] { red, red, Black }, new[] { b[3, 6], b[6, 3], b[5, 5] });

                // Clear with no settings turns the bitmap white.
                new Clear().Apply(b);
                Assert.Equal(White, b[3, 3]);

                // An ellipse in the box 0..4 touches the middle of each side; the box corner and
                // the centre stay white.
                new DrawEllipse { StartPoint = new Vector(0, 0), EndPoint = new Vector(4, 4), PenColor = Black }.Apply(b);
                Assert.Equal(new[] { Black, Black, Black, Black, White, White }, new[] { b[4, 2], b[0, 2], b[2, 0], b[2, 4], b[0, 0], b[2, 2] });
            }
            // The pen size setter rejects 0.
            Assert.Throws<ArgumentOutOfRangeException>(() => new DrawRectangle { PenSize = 0 });
        }

        [Fact]
        public void System_drawing_bitmaps_are_filtered_in_place_or_on_a_clone()
        {
            using (var bitmap = new Bitmap(4, 4, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bitmap))
                    g.Clear(Color.Red);
                // The fast bitmap reads the System.Drawing pixels, so the corner is red.
                using (var fast = bitmap.ToFastBitmapRgb())
                    Assert.Equal(RgbColors.Red, fast[3, 3]);

                // The negative is applied to a copy, and the source stays red.
                using (var clone = bitmap.ApplyFiltersToClone(new Negative()))
                    Assert.Equal(Color.FromArgb(0, 255, 255), clone.GetPixel(0, 0));
                Assert.Equal(Color.FromArgb(255, 0, 0), bitmap.GetPixel(0, 0));

                // Only the rectangle's columns x = 0 and 1 are negated; x = 2 stays red.
                bitmap.ApplyFilters(new Rectangle(0, 0, 2, 4), new Negative());
                Assert.Equal(Color.FromArgb(0, 255, 255), bitmap.GetPixel(1, 0));
                Assert.Equal(Color.FromArgb(255, 0, 0), bitmap.GetPixel(2, 0));

                // Each of these throws ArgumentException: an empty filter list, an int pixel type
                // for a 24-bit RGB bitmap, and a rectangle reaching past the 4-by-4 bitmap.
                Assert.Throws<ArgumentException>(() => bitmap.ApplyFilters(new IFilter<Rgb>[0]));
                Assert.Throws<ArgumentException>(() => bitmap.ToFastBitmap<int>(PixelFormat.Format24bppRgb));
                Assert.Throws<ArgumentException>(() => bitmap.ToFastBitmapRgb(new Rectangle(2, 2, 4, 4)));
            }
        }

        [Fact]
        public void Views_share_memory_and_clones_do_not()
        {
            using (var b = Make(4, 4, (x, y) => 0))
            using (var clone = b.Clone())
            {
                // The view covers (1,1)..(2,2) of b, so view[1,1] is b[2,2]; its width is 2, so x
                // = 2 is out of range.
                using (var view = b.CreateViewUnsafe(1, 1, 2, 2))
                {
                    view[1, 1] = White;
                    Assert.Throws<ArgumentOutOfRangeException>(() => view[2, 0]);
                }
                // The write through the view shows in b but not in the clone made before it.
                Assert.Equal(White, b[2, 2]);
                Assert.Equal(Black, clone[2, 2]);
                Assert.IsType<BitmapRgb>(clone);
            }
        }

        [Fact]
        public void Otsu_splits_a_large_bright_image_between_its_dark_and_mid_levels()
        {
            // There are three bands, 30, 200 and 255; the threshold lands between 30 and 200, so
            // the middle band turns white.
            using (var b = Make(4000, 3000, (x, y) => x < 1000 ? 30 : x < 2000 ? 200 : 255))
            {
                new OtsuBinarization().Apply(b);
                Assert.Equal(new[] { Black, White, White }, new[] { b[0, 0], b[1000, 0], b[2000, 0] });
            }
        }

        [Fact]
        public void Solid_colours_and_colour_round_trips_keep_their_values()
        {
            using (var b = Make(2, 1, (x, y) => 90))
            {
                // A single level leaves no range to stretch, so 90 stays 90.
                new HistogramStretch().Apply(b);
                Assert.Equal(new Rgb(90, 90, 90), b[1]);
            }
            using (var b = new BitmapRgb(1, 1))
            {
                b[0] = new Rgb(0, 255, 255);
                // Converting to YCbCr and back loses a little to rounding: (0,255,255) returns as
                // (0,254,253).
                YCbCr.All.Apply(b);
                YCbCr.FromYCbCr.Apply(b);
                Assert.Equal(new Rgb(0, 254, 253), b[0]);
            }
            using (var gray = new BitmapByte(1, 1))
            {
                // A grey byte bitmap becomes a System.Drawing bitmap with the same value in all
                // three channels.
                gray[0] = 128;
                using (var bitmap = gray.ToBitmap())
                    Assert.Equal(Color.FromArgb(128, 128, 128), bitmap.GetPixel(0, 0));
            }
        }
    }
}
