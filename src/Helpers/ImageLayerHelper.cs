/*
 * Renders an image layer's full-resolution pyramid into one frozen bitmap and can write it to a
 * file through an encoder the caller supplies. BuildTiff can convert the output to another pixel
 * format or extract a single channel, using a tile cache that is disposed before the method
 * returns. SettingUpFilesForAvizo creates or overwrites the output file, builds the bitmap, adds
 * it as a frame and saves.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Maps.Common.Various;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;

namespace Maps.Avizo.Common.Helpers
{
    public static class ImageLayerHelper
    {
        /// <summary>
        /// Each call appends one frame to the encoder it is given, and a WPF encoder can be saved
        /// only once, so pass a new encoder each time.
        /// </summary>
        public static void SettingUpFilesForAvizo(IImageDataService imageDataService, IImageLayer imageLayer, BitmapEncoder bitmapEncoder, string outputImageFilePath, PixelFormat? pixelFormat = null, int? channelNumber = null)
        {
            using (var stream = new FileStream(outputImageFilePath, FileMode.Create))
            {
                // The file is opened before rendering, so a failure while building the bitmap
                // leaves an empty or partial file behind.
                BitmapSource source = BuildTiff(imageDataService, imageLayer, pixelFormat, channelNumber);
                bitmapEncoder.Frames.Add(BitmapFrame.Create(source));
                bitmapEncoder.Save(stream);
            }
        }

        public static BitmapSource BuildTiff(IImageDataService imageDataService, IImageLayer imageLayer, PixelFormat? pixelFormat = null, int? channelNumber = null)
        {
            var imagePyramid = imageDataService.GetPyramidForLayer(imageLayer.Guid);

            // The cache uses the requested pixel format, or the pyramid's disk format when none is
            // given. The single-channel pyramid draws on it, and it is disposed once the pixels
            // have been copied.
            using (PerseusBitmapCache cache = new TileBitmapCache(imagePyramid.ImageSize.Width, imagePyramid.ImageSize.Height, pixelFormat != null ? Maps.Common.Pyramid.Utilities.ConvertPixelFormat(pixelFormat.Value) : Maps.Common.Pyramid.Utilities.ConvertPixelFormat(imagePyramid.DiskPixelFormat), 69206016L))
            {
                // Without a channel number, the layer's own pyramid is copied as it is.
                var pyramid = channelNumber == null ? imagePyramid : imageDataService.CreateSingleChannelPyramid(imageLayer, channelNumber.Value, cache: cache);
                int width = pyramid.ImageSize.Width;
                int height = pyramid.ImageSize.Height;
                double dpiX = 96d;
                double dpiY = 96d;
                var bitmap = new WriteableBitmap(width, height, dpiX, dpiY, pixelFormat ?? pyramid.DiskPixelFormat, null);

                // Copies the whole image, from origin to full size, into the bitmap in one call.
                pyramid.CopyRect(new Rectangle(new System.Drawing.Point(0, 0), pyramid.ImageSize), bitmap, new System.Drawing.Size(pyramid.ImageSize.Width, pyramid.ImageSize.Height));

                // Freezing makes the bitmap read-only so other threads, such as the encoder's, can
                // use it.
                if (bitmap.CanFreeze) bitmap.Freeze();

                return bitmap;
            }
        }
    }
}
