/*
 * Writes small JPEG test files. StbImageWriteSharp encodes a red gradient that runs across each
 * row, and optional APP1 segments for EXIF and XMP go right after the 2-byte start-of-image
 * marker. Exif builds a little-endian TIFF block by hand, with IFD0 text tags, a GPS IFD pointer
 * and the GPS rationals.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StbImageWriteSharp;

namespace PiPlayer.Tests
{
    // Small test pictures: a gradient JPEG with an EXIF block (make, model, date) and an XMP packet (heading, other values).
    public static class TestMedia
    {
        public static string Jpeg(string dir, string name, int width, int height, string make = null, string heading = null, string xmp = null)
        {
            var rgb = new byte[width * height * 3];
            // At width 32, column 16 gets 16*255/32 = 127 red; green and blue are fixed.
            for (int i = 0; i < width * height; i++) { rgb[i * 3] = (byte)(i % width * 255 / width); rgb[i * 3 + 1] = 80; rgb[i * 3 + 2] = 160; }
            var jpeg = new MemoryStream();
            new ImageWriter().WriteJpg(rgb, width, height, ColorComponents.RedGreenBlue, jpeg, 90);
            byte[] body = jpeg.ToArray();
            var segments = new List<byte>();
            if (make != null) segments.AddRange(Segment(0xE1, Exif(make)));
            if (heading != null || xmp != null)
                segments.AddRange(Segment(0xE1, Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0<x:xmpmeta xmlns:x=\"adobe:ns:meta/\"><rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"><rdf:Description xmlns:GPano=\"http://ns.google.com/photos/1.0/panorama/\" xmlns:Pi=\"http://ns.example.com/pi/\" GPano:ProjectionType=\"equirectangular\" " + (heading != null ? "GPano:PoseHeadingDegrees=\"" + heading + "\" " : "") + xmp + "/></rdf:RDF></x:xmpmeta>")));
            string path = Path.Combine(dir, name);
            // The segments go after the SOI marker and before the encoder's own segments.
            File.WriteAllBytes(path, body.Take(2).Concat(segments).Concat(body.Skip(2)).ToArray());
            return path;
        }

        static IEnumerable<byte> Segment(byte marker, byte[] data)
        {
            // The big-endian length counts its own 2 bytes plus the data, but not the marker.
            int n = data.Length + 2;
            return new byte[] { 0xFF, marker, (byte)(n >> 8), (byte)n }.Concat(data);
        }

        // A little-endian TIFF block: IFD0 with Make, Model, DateTime and a GPS IFD at 48°51'30" N, 2°17'40" E.
        static byte[] Exif(string make)
        {
            var tags = new[] { (0x010F, make + "\0"), (0x0110, "TestModel\0"), (0x0132, "2024:01:02 03:04:05\0") };
            var w = new BinaryWriter(new MemoryStream());
            w.Write(Encoding.ASCII.GetBytes("Exif\0\0II"));
            w.Write((short)42); w.Write(8); w.Write((short)(tags.Length + 1));
            // Offsets count from the II of the TIFF header. The 8 header bytes, the 2-byte entry
            // count, four 12-byte entries and the 4-byte next-IFD link give 62, where the strings
            // start.
            int data = 8 + 2 + (tags.Length + 1) * 12 + 4;
            foreach (var (tag, value) in tags)
            {
                w.Write((short)tag); w.Write((short)2); w.Write(value.Length); w.Write(data);
                data += value.Length;
            }
            // The GPS IFD pointer is type 4 (LONG) and points past the strings.
            w.Write((ushort)0x8825); w.Write((short)4); w.Write(1); w.Write(data);
            w.Write(0);
            foreach (var (_, value) in tags) w.Write(Encoding.ASCII.GetBytes(value));
            int gps = data, rationals = gps + 2 + 4 * 12 + 4;
            w.Write((short)4);
            // Values of up to 4 bytes sit in the entry itself, as the N and E references do. Each
            // of the three rationals takes 8 bytes, so the longitude starts 24 bytes after the
            // latitude.
            w.Write((short)1); w.Write((short)2); w.Write(2); w.Write(Encoding.ASCII.GetBytes("N\0\0\0"));
            w.Write((short)2); w.Write((short)5); w.Write(3); w.Write(rationals);
            w.Write((short)3); w.Write((short)2); w.Write(2); w.Write(Encoding.ASCII.GetBytes("E\0\0\0"));
            w.Write((short)4); w.Write((short)5); w.Write(3); w.Write(rationals + 24);
            w.Write(0);
            // Each rational is its numerator, then the denominator 1.
            foreach (int v in new[] { 48, 51, 30, 2, 17, 40 }) { w.Write(v); w.Write(1); }
            return ((MemoryStream)w.BaseStream).ToArray();
        }
    }
}
