// Stand-in for Android.Graphics and Android.Graphics.Drawables: bitmaps decode, scale, rotate
// and compress through SkiaSharp; colours and drawables keep their values.
using System;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public int ToArgb { get; }
        public byte A => (byte)(ToArgb >> 24);
        public byte R => (byte)(ToArgb >> 16);
        public byte G => (byte)(ToArgb >> 8);
        public byte B => (byte)ToArgb;

        public static Color Argb(int a, int r, int g, int b) => new Color((a << 24) | (r << 16) | (g << 8) | b);
        public static Color Rgb(int r, int g, int b) => Argb(255, r, g, b);
        /// <summary>
        /// Only hex strings parse here, through SkiaSharp, so a colour name such as "red", which
        /// Android's ParseColor accepts, throws ArgumentException instead.
        /// </summary>
        public static Color ParseColor(string colorString) => new Color((int)(SKColor.TryParse(colorString, out var c) ? (uint)c : throw new ArgumentException("Unknown color " + colorString)));

        public static Color Black => Rgb(0, 0, 0);
        public static Color Red => Rgb(255, 0, 0);
        public static Color Green => Rgb(0, 255, 0);
        public static Color Transparent => new Color(0);

        public static implicit operator int(Color c) => c.ToArgb;
        public override string ToString() => $"#{(uint)ToArgb:X8}";
    }

    [Flags]
    public enum PaintFlags { UnderlineText = 8, StrikeThruText = 16, LinearText = 64 }

    public enum Format { Unknown = 0, Rgba8888 = 1, Rgb565 = 4 }

    public class Rect : Java.Lang.Object
    {
        public Rect(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left, Top, Right, Bottom;
        public int CenterX() => (Left + Right) / 2;
        public int CenterY() => (Top + Bottom) / 2;
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Value = SKMatrix.Identity;

        public bool PreRotate(float degrees)
        {
            Value = SKMatrix.Concat(Value, SKMatrix.CreateRotationDegrees(degrees));
            return true;
        }
    }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Image;
        Bitmap(SKBitmap image) { Image = image; }
        internal static Bitmap Of(SKBitmap image) => image == null ? null : new Bitmap(image);

        public int Width => Image.Width;
        public int Height => Image.Height;

        public sealed class CompressFormat
        {
            CompressFormat(SKEncodedImageFormat f) { Format = f; }
            internal SKEncodedImageFormat Format { get; }
            public static CompressFormat Jpeg { get; } = new CompressFormat(SKEncodedImageFormat.Jpeg);
        }

        public sealed class Config
        {
            Config(SKColorType t) { Type = t; }
            internal SKColorType Type { get; }
            public static Config Argb8888 { get; } = new Config(SKColorType.Rgba8888);
        }

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var data = Image.Encode(format.Format, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        /// <summary>
        /// isMutable is ignored: the copy is always an editable SkiaSharp bitmap, whereas Android
        /// returns an immutable copy when it is false.
        /// </summary>
        public Bitmap Copy(Config config, bool isMutable) => Of(Image.Copy(config.Type));

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
            => Of(src.Image.Resize(new SKImageInfo(dstWidth, dstHeight, src.Image.ColorType, src.Image.AlphaType), filter ? SKSamplingOptions.Default : new SKSamplingOptions(SKFilterMode.Nearest)));

        /// <summary>The part of the source given by x, y, width and height, transformed by the matrix.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.Value.MapRect(new SKRect(0, 0, width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height), source.Image.ColorType, source.Image.AlphaType);
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(m.Value);
                using var image = SKImage.FromBitmap(source.Image);
                canvas.DrawImage(image, new SKRect(x, y, x + width, y + height), new SKRect(0, 0, width, height), filter ? SKSamplingOptions.Default : new SKSamplingOptions(SKFilterMode.Nearest));
            }
            return Of(result);
        }

        public override void Dispose() => Image.Dispose();
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InPurgeable { get; set; }
        }

        public static Bitmap DecodeFile(string pathName) => DecodeFile(pathName, null);

        public static Bitmap DecodeFile(string pathName, Options opts) => File.Exists(pathName) ? Bitmap.Of(SKBitmap.Decode(pathName)) : null;

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
        {
            if (data == null || length == 0) return null;
            return Bitmap.Of(SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length)));
        }
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }

    /// <summary>A drawable; one read from the app's resources keeps its id.</summary>
    public class Drawable : Java.Lang.Object
    {
        public Drawable() { }
        public Drawable(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }
        public ShapeType Shape { get; private set; }
        public float[] CornerRadii { get; private set; }
        public (int Width, int Color) Stroke { get; private set; }
        public void SetColor(int argb) { Color = argb; }
        public void SetShape(ShapeType shape) { Shape = shape; }
        public void SetCornerRadii(float[] radii) { CornerRadii = radii; }
        public void SetStroke(int width, int color) { Stroke = (width, color); }
    }
}
