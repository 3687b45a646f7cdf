using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Torvorix.Backend.Core
{
    public interface IMeasurementPhotoService
    {
        /// <summary>
        /// Stores the image as PNG and gives its path relative to the photos folder.
        /// </summary>
        string Store(Image image, string fileName, long measurementNumber, DateTime measurementDateUtc);
    }

    /// <summary>
    /// Keeps photos under the photos folder by date and measurement number.
    /// </summary>
    public class MeasurementPhotoService : IMeasurementPhotoService
    {
        public MeasurementPhotoService(string photosFolder)
        {
            PhotosFolder = photosFolder;
        }

        public string PhotosFolder { get; }

        public string Store(Image image, string fileName, long measurementNumber, DateTime measurementDateUtc)
        {
            var relativePath = Path.Combine(measurementDateUtc.ToString("yyyy-MM-dd"), measurementNumber.ToString(), fileName);
            var path = Path.Combine(PhotosFolder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            image.Save(path, ImageFormat.Png);
            return relativePath;
        }
    }
}
