// Stand-in for FFImageLoading.Svg.Forms: no SVG rasteriser is needed off the device, so the SVG
// image is a plain Forms Image and its source names the SVG file with the requested vector size.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : Image
    {
    }

    public class SvgImageSource : ImageSource
    {
        public string File { get; set; }
        public int VectorWidth { get; set; }
        public int VectorHeight { get; set; }

        public static SvgImageSource FromFile(string file, int vectorWidth = 0, int vectorHeight = 0)
        {
            return new SvgImageSource { File = file, VectorWidth = vectorWidth, VectorHeight = vectorHeight };
        }
    }
}

namespace FFImageLoading.Forms
{
    /// <summary>Turns a string into an image source: an SVG file, a URL or a plain file.</summary>
    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;
            if (value.EndsWith(".svg", StringComparison.OrdinalIgnoreCase))
                return FFImageLoading.Svg.Forms.SvgImageSource.FromFile(value);
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme != "file"
                ? ImageSource.FromUri(uri)
                : ImageSource.FromFile(value);
        }
    }
}
