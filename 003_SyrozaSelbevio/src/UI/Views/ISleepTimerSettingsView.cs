/*
 * Lists sleep timer options and raises SettingChanged when the user picks one.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using System;
    using System.Collections.Generic;

    public interface ISleepTimerSettingsView : IView
    {
        void SetOptions(IList<SleepTimerSetting> options);
        event EventHandler<SleepTimerSettingChangedEventArgs> SettingChanged;
    }
}
