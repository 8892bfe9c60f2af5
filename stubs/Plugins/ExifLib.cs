// Stand-in for ExifLib (the program's variant: ExifReader.ReadJpeg to JpegInfo), read with MetadataExtractor.
using System;
using System.IO;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;
using MetadataExtractor.Formats.Png;
using Directory = MetadataExtractor.Directory;

namespace ExifLib
{
    public enum ExifGpsLatitudeRef { Null, North, South }
    public enum ExifGpsLongitudeRef { Null, East, West }
    public enum WhiteBalance { Null, Auto, Manual }

    // Absent values stay empty: DateTime.MinValue, 0, "", Null, {0,0,0}.
    public class JpegInfo
    {
        public string FileName = "";
        public long FileSize;
        public int Width, Height;
        public DateTime DateTimeOriginal = DateTime.MinValue, DateTimeModify = DateTime.MinValue;
        public string Make = "", Model = "", Software = "", Artist = "";
        public ExifGpsLatitudeRef GpsLatitudeRef;
        public double[] GpsLatitude = new double[3];
        public ExifGpsLongitudeRef GpsLongitudeRef;
        public double[] GpsLongitude = new double[3];
        public double GpsAltitude;
        public double EV, FocalLength, FNumber, ExposureTime;
        public int ISO;
        public WhiteBalance WB;
    }

    public static class ExifReader
    {
        const int TagDateTime = 0x0132, TagMake = 0x010F, TagModel = 0x0110, TagSoftware = 0x0131, TagArtist = 0x013B;
        const int TagExposureTime = 0x829A, TagFNumber = 0x829D, TagIso = 0x8827, TagDateTimeOriginal = 0x9003;
        const int TagExposureBias = 0x9204, TagFocalLength = 0x920A, TagExifWidth = 0xA002, TagExifHeight = 0xA003, TagWhiteBalance = 0xA403;
        const int TagLatRef = 1, TagLat = 2, TagLonRef = 3, TagLon = 4, TagAltRef = 5, TagAlt = 6;

        // Never throws: data that is not an image, or an image without EXIF (PNG too), gives empty values.
        // Width/Height: the EXIF pixel size, else the JPEG frame or PNG header size, else 0.
        public static JpegInfo ReadJpeg(byte[] data, string fileName)
        {
            var info = new JpegInfo { FileName = fileName ?? "", FileSize = data != null ? data.Length : 0 };
            if (data == null || data.Length == 0) return info;
            Directory[] dirs;
            try { dirs = ImageMetadataReader.ReadMetadata(new MemoryStream(data, false)).ToArray(); }
            catch (Exception) { return info; }
            try { Fill(info, dirs); }
            catch (Exception) { }
            return info;
        }

        static void Fill(JpegInfo info, Directory[] dirs)
        {
            Directory ifd0 = dirs.OfType<ExifIfd0Directory>().FirstOrDefault();
            Directory sub = dirs.OfType<ExifSubIfdDirectory>().FirstOrDefault();
            Directory gps = dirs.OfType<GpsDirectory>().FirstOrDefault();
            if (ifd0 != null)
            {
                info.Make = Text(ifd0, TagMake);
                info.Model = Text(ifd0, TagModel);
                info.Software = Text(ifd0, TagSoftware);
                info.Artist = Text(ifd0, TagArtist);
                if (ifd0.TryGetDateTime(TagDateTime, out DateTime modify)) info.DateTimeModify = modify;
            }
            if (sub != null)
            {
                if (sub.TryGetDateTime(TagDateTimeOriginal, out DateTime original)) info.DateTimeOriginal = original;
                info.ExposureTime = Number(sub, TagExposureTime);
                info.FNumber = Number(sub, TagFNumber);
                info.EV = Number(sub, TagExposureBias);
                info.FocalLength = Number(sub, TagFocalLength);
                if (sub.TryGetInt32(TagIso, out int iso)) info.ISO = iso;
                if (sub.TryGetInt32(TagWhiteBalance, out int wb)) info.WB = wb == 0 ? WhiteBalance.Auto : wb == 1 ? WhiteBalance.Manual : WhiteBalance.Null;
                if (sub.TryGetInt32(TagExifWidth, out int w) && sub.TryGetInt32(TagExifHeight, out int h) && w > 0 && h > 0) { info.Width = w; info.Height = h; }
            }
            if (info.Width == 0 || info.Height == 0)
            {
                Directory jpeg = dirs.OfType<JpegDirectory>().FirstOrDefault(), png = dirs.OfType<PngDirectory>().FirstOrDefault();
                int w = 0, h = 0;
                if (jpeg != null) { jpeg.TryGetInt32(JpegDirectory.TagImageWidth, out w); jpeg.TryGetInt32(JpegDirectory.TagImageHeight, out h); }
                else if (png != null) { png.TryGetInt32(PngDirectory.TagImageWidth, out w); png.TryGetInt32(PngDirectory.TagImageHeight, out h); }
                if (w > 0 && h > 0) { info.Width = w; info.Height = h; }
            }
            if (gps != null)
            {
                string latRef = Text(gps, TagLatRef), lonRef = Text(gps, TagLonRef);
                double[] lat = Dms(gps, TagLat), lon = Dms(gps, TagLon);
                if (lat != null && (latRef == "N" || latRef == "S"))
                {
                    info.GpsLatitudeRef = latRef == "N" ? ExifGpsLatitudeRef.North : ExifGpsLatitudeRef.South;
                    info.GpsLatitude = lat;
                }
                if (lon != null && (lonRef == "E" || lonRef == "W"))
                {
                    info.GpsLongitudeRef = lonRef == "E" ? ExifGpsLongitudeRef.East : ExifGpsLongitudeRef.West;
                    info.GpsLongitude = lon;
                }
                info.GpsAltitude = Number(gps, TagAlt);
                if (gps.TryGetInt32(TagAltRef, out int altRef) && altRef == 1) info.GpsAltitude = -info.GpsAltitude;
            }
        }

        static string Text(Directory d, int tag)
        {
            string s = d.GetString(tag);
            return s == null ? "" : s.Trim('\0', ' ');
        }

        static double Number(Directory d, int tag)
        {
            if (d.TryGetRational(tag, out Rational r)) return r.Denominator == 0 ? 0 : r.ToDouble();
            return d.TryGetDouble(tag, out double v) ? v : 0;
        }

        static double[] Dms(Directory d, int tag)
        {
            Rational[] r = d.GetRationalArray(tag);
            if (r == null || r.Length < 3) return null;
            return r.Take(3).Select(x => x.Denominator == 0 ? 0 : x.ToDouble()).ToArray();
        }
    }
}
