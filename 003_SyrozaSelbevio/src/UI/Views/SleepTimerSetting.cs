/*
 * Labeled sleep timer option with its duration and an enabled flag.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
    public struct SleepTimerSetting
    {
        public string Label;
        public bool Enabled;
        public TimeSpan Time;
    }
}
