/*
 * Picks the Xamarin.Forms Android image handler that matches the concrete type of an ImageSource.
 * Any other source type yields null, so callers must check before loading.
 */
using Xamarin.Forms.Platform.Android;

namespace LanroTec.Droid.Misc
{
	public static class ExtensionMethods
	{
		public static IImageSourceHandler GetHandler(this Xamarin.Forms.ImageSource source)
		{
			IImageSourceHandler handler = null;

			if (source is Xamarin.Forms.UriImageSource)
			{
				handler = new ImageLoaderSourceHandler();
			}
			else if (source is Xamarin.Forms.FileImageSource)
			{
				handler = new FileImageSourceHandler();
			}
			else if (source is Xamarin.Forms.StreamImageSource)
			{
				handler = new StreamImagesourceHandler();
			}

			return handler;
		}
	}
}
