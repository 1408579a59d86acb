// Stand-in of the Windows Phone platform: System.Windows.Media and its Imaging part. Bitmaps are
// decoded, scaled and encoded for real with SkiaSharp.
using System.IO;
using SkiaSharp;

namespace System.Windows.Media
{
    public class ImageSource
    {
    }

    public class Brush
    {
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }

    public class Transform
    {
    }

    public class CompositeTransform : Transform
    {
    }
}

namespace System.Windows.Media.Animation
{
    /// <summary>Holds the namespace that the app's pages name in a using directive; nothing in it is called.</summary>
    internal static class Namespace
    {
    }
}

namespace System.Windows.Ink
{
    /// <summary>Holds the namespace that the app's pages name in a using directive; nothing in it is called.</summary>
    internal static class Namespace
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public enum BitmapCreateOptions
    {
        None
    }

    public class BitmapSource : ImageSource
    {
        internal SKBitmap Bitmap;

        public int PixelWidth
        {
            get { return Bitmap?.Width ?? 0; }
        }

        public int PixelHeight
        {
            get { return Bitmap?.Height ?? 0; }
        }

        public void SetSource(Stream streamSource)
        {
            Bitmap = SKBitmap.Decode(streamSource) ?? throw new ArgumentException("The stream holds no picture.");
        }
    }

    /// <summary>Decodes at once; a relative UriSource is a file of the app's output folder.</summary>
    public class BitmapImage : BitmapSource
    {
        Uri uriSource;

        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public BitmapCreateOptions CreateOptions { get; set; }

        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                using (Stream file = File.OpenRead(Path.Combine(AppContext.BaseDirectory, value.OriginalString.TrimStart('/'))))
                    SetSource(file);
            }
        }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            Bitmap = new SKBitmap(pixelWidth, pixelHeight);
        }

        public WriteableBitmap(BitmapSource source)
        {
            Bitmap = source.Bitmap.Copy();
        }
    }

    public static class Extensions
    {
        /// <summary>Decodes the picture and scales it to the bitmap's size.</summary>
        public static void LoadJpeg(this WriteableBitmap bitmap, Stream source)
        {
            using (SKBitmap decoded = SKBitmap.Decode(source))
                bitmap.Bitmap = decoded.Resize(bitmap.Bitmap.Info, new SKSamplingOptions(SKFilterMode.Linear));
        }

        /// <summary>Encodes the bitmap, scaled to the given size, as a JPEG of the given quality.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            using (SKBitmap scaled = bitmap.Bitmap.Resize(new SKImageInfo(targetWidth, targetHeight), new SKSamplingOptions(SKFilterMode.Linear)))
                scaled.Encode(targetStream, SKEncodedImageFormat.Jpeg, quality);
        }
    }
}
