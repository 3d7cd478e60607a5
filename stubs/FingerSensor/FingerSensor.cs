// The sensor shared by the fingerprint scanner stand-ins (stubs/Suprema, stubs/NITGEN, stubs/ControliD,
// stubs/Morpho, stubs/Sagem), compiled into each of them. A scanner is plugged in when its folder $PORTAL_DEVICES/<device>/ exists
// (<program folder>/devices/<device>/ when PORTAL_DEVICES is unset); each image file in it is a finger
// on the sensor. What a scanner reports is computed from the image: its grey pixels, a quality (the
// contrast of the ridges) and a template (per cell of a 12 x 12 grid: mean grey and ridge direction).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace FingerSensor
{
    internal sealed class Finger
    {
        public int Width;
        public int Height;
        public byte[] Grey;
        public int Quality;
        public byte[] Template;

        public Bitmap ToBitmap()
        {
            var bmp = new Bitmap(Width, Height, PixelFormat.Format32bppArgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < Height; y++)
            {
                int[] row = new int[Width];
                for (int x = 0; x < Width; x++)
                    row[x] = Color.FromArgb(Grey[y * Width + x], Grey[y * Width + x], Grey[y * Width + x]).ToArgb();
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, Width);
            }
            bmp.UnlockBits(data);
            return bmp;
        }
    }

    internal static class Sensor
    {
        private const int Cells = 12;
        private static readonly string[] ImageTypes = { ".png", ".bmp", ".jpg", ".jpeg", ".gif", ".tif", ".tiff" };
        private static readonly Dictionary<string, int> next = new Dictionary<string, int>();

        public static string Folder(string device)
        {
            string root = Environment.GetEnvironmentVariable("PORTAL_DEVICES");
            if (string.IsNullOrEmpty(root))
                root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices");
            return Path.Combine(root, device);
        }

        public static bool Plugged(string device)
        {
            return Directory.Exists(Folder(device));
        }

        /// <summary>
        /// The scanner's serial number, from the place it is plugged into (its folder).
        /// </summary>
        public static string Serial(string device)
        {
            using (var sha = SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Path.GetFullPath(Folder(device)))), 0, 6).Replace("-", "");
        }

        /// <summary>
        /// The image files on the sensor, in name order; none when the scanner is unplugged.
        /// </summary>
        public static string[] Files(string device)
        {
            if (!Plugged(device))
                return new string[0];
            return Directory.GetFiles(Folder(device))
                .Where(f => ImageTypes.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// The finger on a one-finger sensor: the images take turns, the next one after each Lift.
        /// Null when there is none (or it cannot be read yet).
        /// </summary>
        public static Finger Present(string device)
        {
            string[] files = Files(device);
            if (files.Length == 0)
                return null;
            int n;
            lock (next)
                next.TryGetValue(device, out n);
            return Read(files[n % files.Length]);
        }

        public static void Lift(string device)
        {
            lock (next)
            {
                int n;
                next.TryGetValue(device, out n);
                next[device] = n + 1;
            }
        }

        public static Finger Read(string file)
        {
            try
            {
                using (var image = new Bitmap(file))
                    return Scan(image);
            }
            catch (Exception e) when (e is IOException || e is ArgumentException || e is ExternalException)
            {
                return null;
            }
        }

        private static Finger Scan(Bitmap image)
        {
            int w = image.Width, h = image.Height;
            var finger = new Finger { Width = w, Height = h, Grey = new byte[w * h] };
            using (var argb = new Bitmap(w, h, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(argb))
                    g.DrawImage(image, 0, 0, w, h);
                BitmapData data = argb.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                byte[] row = new byte[w * 4];
                for (int y = 0; y < h; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    for (int x = 0; x < w; x++)
                        finger.Grey[y * w + x] = (byte)((row[4 * x] * 114 + row[4 * x + 1] * 587 + row[4 * x + 2] * 299) / 1000);
                }
                argb.UnlockBits(data);
            }

            // Quality: the spread of the grey levels; dark ridges on a light ground with a standard
            // deviation of 64 or more (black and white stripes have 127) give 100, a flat image 0.
            double mean = finger.Grey.Average(b => (double)b);
            double sd = Math.Sqrt(finger.Grey.Average(b => (b - mean) * (b - mean)));
            finger.Quality = (int)Math.Min(100, Math.Round(sd * 100 / 64));

            // Template: "FT", the quality, the grid size, then per cell its mean grey and its ridge
            // direction (0: the grey changes across x only, ridges run up and down; 255: across y only).
            var template = new List<byte> { (byte)'F', (byte)'T', (byte)finger.Quality, Cells, Cells };
            for (int cy = 0; cy < Cells; cy++)
                for (int cx = 0; cx < Cells; cx++)
                {
                    long sum = 0, count = 0, dx = 0, dy = 0;
                    for (int y = cy * h / Cells; y < (cy + 1) * h / Cells; y++)
                        for (int x = cx * w / Cells; x < (cx + 1) * w / Cells; x++)
                        {
                            int g = finger.Grey[y * w + x];
                            sum += g;
                            count++;
                            if (x + 1 < w) dx += Math.Abs(finger.Grey[y * w + x + 1] - g);
                            if (y + 1 < h) dy += Math.Abs(finger.Grey[(y + 1) * w + x] - g);
                        }
                    template.Add((byte)(count == 0 ? 0 : sum / count));
                    template.Add((byte)(dx + dy == 0 ? 128 : 255 * dy / (dx + dy)));
                }
            finger.Template = template.ToArray();
            return finger;
        }
    }
}
