/*
 * Provides Color helpers for two separate checks. IsInProminentHueRange picks one of three fixed
 * point lists by hue, then tests whether the color's saturation and brightness, as percentages,
 * lie on the inner side of the polyline those points form. GetContrast and IsHighContrast compute
 * a weighted RGB sum and compare it to a threshold. The methods share only the static fields, so
 * changing a field changes every later call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Syroza.Selbevio
{
    public static class ColorExtensions
    {
        /// <summary>
        /// Compared against GetContrast's result. That result ranges from 0 to 255 because the
        /// three weights below add up to 1.
        /// </summary>
        public static float HIGH_CONTRAST_THRESHOLD = 180f;
        /// <summary>
        /// These are public, writable statics. Reassigning any of them changes GetContrast, and
        /// through it IsHighContrast, for all callers from then on.
        /// </summary>
        public static float RED_CONTRAST_SCALING = 0.299f;
        public static float GREEN_CONTRAST_SCALING = 0.587f;
        public static float BLUE_CONTRAST_SCALING = 0.114f;

        /// <summary>
        /// Each tuple is (saturation %, brightness %). The entries are consecutive vertices of a
        /// polyline, so their order matters: every adjacent pair forms one directed segment that
        /// IsInProminentHueRange tests against.
        /// </summary>
        private static List<Tuple<float, float>> BlueMagentaValidColors = new List<Tuple<float, float>> { new Tuple<float, float>(54, 98),
                                                                                                   new Tuple<float, float>(46, 33),
                                                                                                   new Tuple<float, float>(100, 31) };
        private static List<Tuple<float, float>> GreenCyanValidColors = new List<Tuple<float, float>> { new Tuple<float, float>(65, 99),
                                                                                                  new Tuple<float, float>(56, 94),
                                                                                                  new Tuple<float, float>(52, 90),
                                                                                                  new Tuple<float, float>(48, 84),
                                                                                                  new Tuple<float, float>(46, 77),
                                                                                                  new Tuple<float, float>(44, 67),
                                                                                                  new Tuple<float, float>(46, 59),
                                                                                                  new Tuple<float, float>(50, 54),
                                                                                                  new Tuple<float, float>(54, 48),
                                                                                                  new Tuple<float, float>(58, 44),
                                                                                                  new Tuple<float, float>(65, 41),
                                                                                                  new Tuple<float, float>(76, 37),
                                                                                                  new Tuple<float, float>(82, 35),
                                                                                                  new Tuple<float, float>(90, 35),
                                                                                                  new Tuple<float, float>(97, 36),
                                                                                                  new Tuple<float, float>(100, 38) };
        private static List<Tuple<float, float>> RedYellowValidColors = new List<Tuple<float, float>> { new Tuple<float, float>(74, 100),
                                                                                                     new Tuple<float, float>(69, 95),
                                                                                                     new Tuple<float, float>(58, 89),
                                                                                                     new Tuple<float, float>(51, 83),
                                                                                                     new Tuple<float, float>(47, 79),
                                                                                                     new Tuple<float, float>(44, 67),
                                                                                                     new Tuple<float, float>(45, 59),
                                                                                                     new Tuple<float, float>(49, 52),
                                                                                                     new Tuple<float, float>(56, 46),
                                                                                                     new Tuple<float, float>(66, 40),
                                                                                                     new Tuple<float, float>(78, 34),
                                                                                                     new Tuple<float, float>(90, 30),
                                                                                                     new Tuple<float, float>(97, 30),
                                                                                                     new Tuple<float, float>(100, 33) };

        /// <summary>
        /// Returns true only when the color's (saturation, brightness) point lies strictly left of
        /// every directed segment of the chosen polyline. A point exactly on a segment counts as
        /// outside. A list with fewer than two points would leave the result true.
        /// </summary>
        public static bool IsInProminentHueRange(this Color color)
        {
            float saturation = color.GetSaturation() * 100f;
            float brightness = color.GetBrightness() * 100f;
            float hue = color.GetHue();
            bool result = true;

            List<Tuple<float, float>> valid_colors = null;
            // Hue is in degrees. Above 230 uses the blue/magenta list, above 110 up to 230 uses
            // green/cyan, and 110 or below, including 0, uses red/yellow.
            if (hue > 230f)
                valid_colors = BlueMagentaValidColors;
            else if (hue > 110f)
                valid_colors = GreenCyanValidColors;
            else
                valid_colors = RedYellowValidColors;

            Tuple<float, float> color_to_test = new Tuple<float, float>(saturation, brightness);
            // The loop stops at the first segment that fails, because result then becomes false.
            for (int i = 0; i < valid_colors.Count - 1 && result; i++)
            {
                Tuple<float, float> a = valid_colors[i];
                Tuple<float, float> b = valid_colors[i + 1];
                // This is the 2D cross product of (b - a) and (p - a), and it is positive when p
                // is left of a→b. Example with the blue/magenta list and p = (50, 50): the segment
                // (54,98)→(46,33) gives (-8)(-48) - (-65)(-4) = 124, and the segment
                // (46,33)→(100,31) gives 54·17 - (-2)·4 = 926, so the result is true.
                result = ((b.Item1 - a.Item1) * (color_to_test.Item2 - a.Item2) - (b.Item2 - a.Item2) * (color_to_test.Item1 - a.Item1)) > 0f;
            }

            return result;
        }

        /// <summary>
        /// Weighted sum of the 0–255 channels. White gives 255, and pure green (0,255,0) gives
        /// about 149.7.
        /// </summary>
        public static float GetContrast(this Color color)
        {
            return color.R*RED_CONTRAST_SCALING + color.G*GREEN_CONTRAST_SCALING + color.B*BLUE_CONTRAST_SCALING;
        }

        /// <summary>
        /// Strictly greater than the threshold. With the default of 180, white is high contrast but
        /// pure green is not.
        /// </summary>
        public static bool IsHighContrast(this Color color)
        {
            return color.GetContrast() > HIGH_CONTRAST_THRESHOLD;
        }
    }
}
