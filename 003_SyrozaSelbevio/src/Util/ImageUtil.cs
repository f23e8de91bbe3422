/*
 * Image helpers that work on raw 32-bit pixel buffers. GetBlurred applies a box blur of the given
 * radius, first along rows and then along columns. It keeps running channel sums, so each pixel
 * costs constant time whatever the radius, and it returns only the pixel bytes, without the
 * header. GetProminentColor groups pixels by hue and keeps frequent, not-too-bright colours from
 * the busiest buckets. It returns the darkest of the most frequent of these, or black when none
 * qualify.
 */
using System.Collections.Generic;
using System.Drawing;
using Hyena;
using System;
using System.Linq;

namespace Syroza.Selbevio.Util
{
    public static class ImageUtil
    {
        static readonly string TAG = "ImageUtil";

        /// <summary>
        /// Per hue bucket: the total pixel count and how often each exact colour occurs.
        /// </summary>
        struct ColorPopularityEntry
        {
            public int Count;
            public Dictionary<Color, int> ColorMap;
        }

        public static byte[] GetBlurred(byte[] sourceBytes, int headerLength, int imageWidth, int imageHeight, int radius)
        {
            if (radius < 1)
            {
                Log.Error(TAG, "GetBlurred called with illegal radius: {0} - returning null", radius);
                return null;
            }

            int w = imageWidth;
            int h = imageHeight;

            int source_data_length = sourceBytes.Length - headerLength;

            var source_data = new Int32[source_data_length / 4];
            var blurred = new Int32[source_data.Length];

            // The bytes after the header must be exactly four per pixel, otherwise
            // ArgumentException is thrown.
            if (w * h * 4 != source_data_length)
                throw new ArgumentException("Invalid image format! imageHeight * imageWidth != sourceBytes.Length - headerLength", "source_bytes");

            Buffer.BlockCopy(sourceBytes, headerLength, source_data, 0, source_data_length);

            int wm = w-1;
            int hm = h-1;
            int wh = w*h;
            // Window width. Radius 2 gives div 5, and dv maps any sum up to 5 * 255 = 1275 to its
            // average, e.g. dv[1275] = 255.
            int div = radius + radius + 1;

            int[] r = new int[wh];
            int[] g = new int[wh];
            int[] b = new int[wh];
            int rsum,gsum,bsum,x,y,i,p,p1,p2,yp,yi,yw;
            int[] vmin = new int[Math.Max(w, h)];
            int[] vmax = new int[Math.Max(w, h)];

            int[] dv = new int[256 * div];
            for (i = 0; i < 256 * div; i++)
                dv[i] = i / div;

            yw = yi = 0;

            for (y = 0; y < h; y++)
            {
                rsum = gsum = bsum = 0;

                // Seeds the window for the row's first pixel. Indices clamp to the row, so the
                // left edge pixel counts radius + 1 times.
                for(i = -radius; i <= radius; i++)
                {
                    int p_ = source_data[yi + Math.Min(wm, Math.Max(i, 0))];
                    rsum += (p_ & 0xff0000) >> 16;
                    gsum += (p_ & 0x00ff00) >> 8;
                    bsum += p_ & 0x0000ff;
                }
                
                for (x = 0; x < w; x++)
                {

                    r[yi] = dv[rsum];
                    g[yi] = dv[gsum];
                    b[yi] = dv[bsum];

                    // Slide offsets depend only on x, so they are computed on the first row and
                    // reused; vmin holds the entering index and vmax the leaving one.
                    if (y == 0)
                    {
                        vmin[x] = Math.Min(x + radius + 1, wm);
                        vmax[x] = Math.Max(x - radius, 0);
                    }

                    p1 = source_data[yw + vmin[x]];
                    p2 = source_data[yw + vmax[x]];

                    // Subtracting the masked values before shifting is exact: both are multiples
                    // of 65536 or 256, and >> on a negative int keeps the sign.
                    rsum += ((p1 & 0xff0000) - (p2 & 0xff0000)) >> 16;
                    gsum += ((p1 & 0x00ff00) - (p2 & 0x00ff00)) >> 8;
                    bsum += (p1 & 0x0000ff) - (p2 & 0x0000ff);

                    yi++;
                }
                yw += w;
            }

            for (x = 0; x < w; x++)
            {
                rsum = gsum = bsum = 0;

                // Starts radius rows above the top; Max(0, yp) clamps those rows to row 0.
                yp = -radius*w;

                for(i = -radius; i <= radius; i++)
                {
                    yi = Math.Max(0, yp) + x;
                    rsum += r[yi];
                    gsum += g[yi];
                    bsum += b[yi];
                    yp += w;
                }

                yi = x;
                for(y = 0; y < h; y++)
                {
                    // Alpha is forced to opaque; the channels come from the horizontal-pass arrays
                    // r, g and b.
                    blurred[yi] = unchecked((int)0xff000000) | (dv[rsum] << 16) | (dv[gsum] << 8) | dv[bsum];

                    if (x == 0)
                    {
                        // The same arrays are reused for columns, now storing row start offsets
                        // (row * w), filled while x is 0.
                        vmin[y] = Math.Min(y + radius + 1, hm) * w;
                        vmax[y] = Math.Max(y - radius, 0) * w;
                    }

                    p1 = x + vmin[y];
                    p2 = x + vmax[y];

                    rsum += r[p1] - r[p2];
                    gsum += g[p1] - g[p2];
                    bsum += b[p1] - b[p2];

                    yi += w;
                }
            }

            var converted_data = new byte[source_data_length];
            Buffer.BlockCopy(blurred, 0, converted_data, 0, source_data_length);
            return converted_data;
        }

        public static Color GetProminentColor(byte[] sourceBytes)
        {
            Color best_color = Color.Black;

            if (sourceBytes == null || sourceBytes.Length % 4 != 0)
            {
                Log.Error(TAG, "GetProminentColor called with invalid image data");
                return best_color;
            }

            var hue_map = new Dictionary<int, ColorPopularityEntry>();

            for (int i = 0; i < sourceBytes.Length; i += 4)
            {
                // Bytes are read as red, green, blue, alpha; colours that differ only in alpha are
                // counted as separate colours.
                Color c = Color.FromArgb(sourceBytes[i + 3], sourceBytes[i], sourceBytes[i + 1], sourceBytes[i + 2]);
                if (c.IsInProminentHueRange())
                {
                    float hue = c.GetHue();
                    // Hue rounds to the nearest multiple of 25: hue 37 gives 1.48, so bucket 25;
                    // hue 38 gives 1.52, so bucket 50.
                    int bucket = ((int)Math.Round(hue / 25f)) * 25;

                    if (hue_map.ContainsKey(bucket))
                    {
                        ColorPopularityEntry entry = hue_map[bucket];
                        entry.Count++;
                        if (entry.ColorMap.ContainsKey(c))
                        {
                            entry.ColorMap[c]++;
                        }
                        else
                        {
                            entry.ColorMap.Add(c, 1);
                        }
                        // ColorPopularityEntry is a struct, so the changed copy must be stored
                        // back or the Count increment is lost.
                        hue_map[bucket] = entry;
                    }
                    else 
                    {
                        var entry = new ColorPopularityEntry();
                        entry.Count = 1;
                        entry.ColorMap = new Dictionary<Color, int>();
                        entry.ColorMap.Add(c, 1);
                        hue_map.Add(bucket, entry);
                    }
                }
            }

            var sorted_entries_list = new List<ColorPopularityEntry>(hue_map.Values);
            var selected_colors = new List<Tuple<int, Color>>();

            sorted_entries_list.Sort(delegate(ColorPopularityEntry val, ColorPopularityEntry otherVal)
            {
                // Buckets are ordered by how many distinct colours they hold, descending, not by
                // pixel Count.
                return otherVal.ColorMap.Count.CompareTo(val.ColorMap.Count);
            });

            int count_to_consider = Math.Min(sorted_entries_list.Count, 10);
            for (int i = 0; i < count_to_consider; i++)
            {
                foreach (KeyValuePair<Color, int> val in sorted_entries_list[i].ColorMap)
                {
                    var color = val.Key;
                    // Colours seen two times or fewer, and those with brightness at or above
                    // 230/255 (about 0.9), are dropped.
                    if (val.Value <= 2)
                        continue;

                    if (color.GetBrightness() * 255f >= 230f)
                        continue;

                    selected_colors.Add (new Tuple<int, Color> (val.Value, color));
                }
            }

            selected_colors.Sort(delegate(Tuple<int, Color> val, Tuple<int, Color> otherVal)
            {
                // Most frequent first.
                return otherVal.Item1.CompareTo(val.Item1);
            });

            float min_brightness = -1f;
            int check_count = Math.Min(selected_colors.Count, 20);
            for (int i = 0; i < check_count; i++)
            {
                Color c = selected_colors[i].Item2;
                // Keeps the darkest of the 20 most frequent colours taken.
                if (min_brightness < 0f || c.GetBrightness() < min_brightness)
                {
                    best_color = c;
                    min_brightness = c.GetBrightness();
                }
            }

            return best_color;
        }

    }
}
