// Stand-in shared by the fingerprint acquisition SDK (Morpho.MorphoAcquisition) and its template
// kit (Sagem.MorphoKit): the template computed from the finger image the sensor
// (stubs/FingerSensor, device "morpho") sees. Linked into both stand-in assemblies, hence internal.
//
// Template layout: format, coder, flags (1 consolidated, 2 juvenile, 4 compressed), quality
// (0..100), count n, then n points, strongest first. A point is x, y, ridge angle (0..255 for
// 0..180 degrees), strength, kind and coherence; a format keeps the first 3 to 6 of these bytes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace FingerprintStandIn
{
    internal sealed class FingerTemplate
    {
        public const int Consolidated = 1, Juvenile = 2, Compressed = 4;

        // Bytes per point for each TemplateFormat value (0..9); a compressed template keeps 3.
        private static readonly int[] PointSize = { 5, 4, 3, 6, 6, 5, 3, 4, 3, 4 };
        // Points kept for each CoderAlgorithm value (V6, V9, V10, EmbeddedCoder).
        private static readonly int[] PointCount = { 40, 52, 64, 48 };

        public int Format, Coder, Flags, Quality;
        public List<byte[]> Points = new List<byte[]>();

        /// <summary>
        /// Ridge flow of the image in cells (12 px, 8 px for a juvenile finger): each cell's
        /// gradient energy, ridge angle and coherence. Consolidation adds two reads shifted by one
        /// pixel. Quality is the share of cells with clear ridges; the points are the strongest cells.
        /// </summary>
        public static FingerTemplate Extract(byte[] grey, int width, int height, int coder, bool juvenile, bool consolidation)
        {
            int cell = juvenile ? 8 : 12;
            int cols = Math.Max(1, (width - 2) / cell), rows = Math.Max(1, (height - 2) / cell);
            double[] sxx = new double[cols * rows], syy = new double[cols * rows], sxy = new double[cols * rows], sum = new double[cols * rows];
            int[] count = new int[cols * rows];
            int reads = consolidation ? 3 : 1;
            for (int r = 0; r < reads; r++)
            {
                int dx = r == 1 ? 1 : 0, dy = r == 2 ? 1 : 0;
                for (int y = 1 + dy; y < height - 1; y++)
                    for (int x = 1 + dx; x < width - 1; x++)
                    {
                        int c = Math.Min((y - 1 - dy) / cell, rows - 1) * cols + Math.Min((x - 1 - dx) / cell, cols - 1);
                        double gx = grey[y * width + x + 1] - grey[y * width + x - 1];
                        double gy = grey[(y + 1) * width + x] - grey[(y - 1) * width + x];
                        sxx[c] += gx * gx;
                        syy[c] += gy * gy;
                        sxy[c] += gx * gy;
                        sum[c] += grey[y * width + x];
                        count[c]++;
                    }
            }

            var template = new FingerTemplate { Coder = coder, Flags = (consolidation ? Consolidated : 0) | (juvenile ? Juvenile : 0) };
            var cells = new List<KeyValuePair<double, byte[]>>();
            int clear = 0;
            for (int c = 0; c < cols * rows; c++)
            {
                if (count[c] == 0)
                    continue;
                double energy = (sxx[c] + syy[c]) / count[c];
                double coherence = energy > 0 ? Math.Sqrt((sxx[c] - syy[c]) * (sxx[c] - syy[c]) + 4 * sxy[c] * sxy[c]) / (sxx[c] + syy[c]) : 0;
                double angle = (0.5 * Math.Atan2(2 * sxy[c], sxx[c] - syy[c]) + Math.PI * 1.5) % Math.PI;
                if (energy > 100 && coherence > 0.5)
                    clear++;
                byte[] point =
                {
                    (byte)Math.Min(255, ((c % cols) * cell + cell / 2) * 255 / width),
                    (byte)Math.Min(255, ((c / cols) * cell + cell / 2) * 255 / height),
                    (byte)Math.Min(255, (int)(angle / Math.PI * 256)),
                    (byte)Math.Min(255, (int)Math.Sqrt(energy)),
                    (byte)(sum[c] / count[c] < 128 ? 1 : 2),
                    (byte)Math.Min(255, (int)(coherence * 255))
                };
                cells.Add(new KeyValuePair<double, byte[]>(energy * coherence, point));
            }
            template.Quality = clear * 100 / (cols * rows);
            template.Points = cells.Where(p => p.Key > 0).OrderByDescending(p => p.Key).Take(PointCount[coder]).Select(p => p.Value).ToList();
            return template;
        }

        /// <summary>
        /// The template's bytes; compressed: exactly size bytes, as many points as fit, the rest zero.
        /// </summary>
        public byte[] Encode(int size = 0)
        {
            int n = Points.Count, each = (Flags & Compressed) != 0 ? 3 : PointSize[Format];
            if ((Flags & Compressed) != 0)
                n = Math.Min(n, (size - 5) / each);
            byte[] bytes = new byte[(Flags & Compressed) != 0 ? size : 5 + n * each];
            bytes[0] = (byte)Format;
            bytes[1] = (byte)Coder;
            bytes[2] = (byte)Flags;
            bytes[3] = (byte)Quality;
            bytes[4] = (byte)n;
            for (int i = 0; i < n; i++)
                Array.Copy(Points[i], 0, bytes, 5 + i * each, each);
            return bytes;
        }

        /// <summary>
        /// Reads a template made by Encode; ArgumentException for other bytes.
        /// </summary>
        public static FingerTemplate Decode(byte[] bytes)
        {
            if (bytes == null || bytes.Length < 5 || bytes[0] >= PointSize.Length || bytes[1] >= PointCount.Length)
                throw new ArgumentException("not a fingerprint template");
            var template = new FingerTemplate { Format = bytes[0], Coder = bytes[1], Flags = bytes[2], Quality = bytes[3] };
            int n = bytes[4], each = (template.Flags & Compressed) != 0 ? 3 : PointSize[template.Format];
            if (5 + n * each > bytes.Length || ((template.Flags & Compressed) == 0 && 5 + n * each != bytes.Length))
                throw new ArgumentException("not a fingerprint template");
            for (int i = 0; i < n; i++)
            {
                byte[] point = new byte[6];
                Array.Copy(bytes, 5 + i * each, point, 0, each);
                template.Points.Add(point);
            }
            return template;
        }
    }
}
