// Stand-in for the host's image services and tile caches (Maps.Plugins, Maps.Common.Various,
// Maps.Common.Pyramid), used by Helpers/ImageLayerHelper.cs alone. These types name WPF's
// PresentationCore, which Mono lacks, so they stay in this file and are built, never run here.
using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Maps.Common.Various;
using DrawingPixelFormat = System.Drawing.Imaging.PixelFormat;

namespace Maps.Plugins.Interfaces
{
    public interface IImageLayer : ILayer
    {
        Guid Guid { get; }
    }
}

namespace Maps.Plugins.Interfaces.Services
{
    public interface IImagePyramid
    {
        Size ImageSize { get; }
        PixelFormat DiskPixelFormat { get; }
        void CopyRect(Rectangle sourceRect, WriteableBitmap target, Size targetSize);
    }

    public interface IImageDataService
    {
        IImagePyramid GetPyramidForLayer(Guid layerGuid);
        IImagePyramid CreateSingleChannelPyramid(IImageLayer imageLayer, int channelNumber, PerseusBitmapCache cache = null);
    }
}

namespace Maps.Common.Various
{
    public abstract class PerseusBitmapCache : IDisposable
    {
        public virtual void Dispose()
        {
        }
    }

    /// <summary>
    /// Holds no tiles: the host service that fills the cache is not part of this stand-in.
    /// </summary>
    public class TileBitmapCache : PerseusBitmapCache
    {
        public TileBitmapCache(int width, int height, DrawingPixelFormat pixelFormat, long maxBytes)
        {
        }
    }
}

namespace Maps.Common.Pyramid
{
    public static class Utilities
    {
        public static DrawingPixelFormat ConvertPixelFormat(PixelFormat pixelFormat)
        {
            if (pixelFormat == PixelFormats.Gray8) return DrawingPixelFormat.Format8bppIndexed;
            if (pixelFormat == PixelFormats.Gray16) return DrawingPixelFormat.Format16bppGrayScale;
            if (pixelFormat == PixelFormats.Bgr24) return DrawingPixelFormat.Format24bppRgb;
            if (pixelFormat == PixelFormats.Bgr32) return DrawingPixelFormat.Format32bppRgb;
            if (pixelFormat == PixelFormats.Bgra32) return DrawingPixelFormat.Format32bppArgb;
            throw new NotSupportedException("Pixel format " + pixelFormat + " is not supported.");
        }
    }
}
