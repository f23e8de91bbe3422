/*
 * Connects an equalizer view to the player's audio-effect settings, which the session holds as
 * JSON. The constructor fills the view from the equalizer entry, or hides the equalizer when there
 * is none, then subscribes to preset, enable and band-level events. Enable and band changes send
 * the full flag and band levels. A preset change sends the preset, then waits for the player's
 * next AvailableAudioFx change to read back the resulting band levels. Dispose also removes that
 * one-shot handler in case it is still pending.
 */
using System;

using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Player;

using Hyena;
using Hyena.Json;
using System.Linq;
using Syroza.Selbevio.Ipc.Messages;
using Hyena.Collections;

using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
    public class EqualizerPresenter : Presenter<IEqualizerView>
    {
        const string TAG = "EqualizerPresenter";

        /// <summary>
        /// Index of the "User" entry appended after the player's preset names, e.g. five names give
        /// index 5; it stays 0 when no names are supplied.
        /// </summary>
        int user_preset_position;

        public EqualizerPresenter (IEqualizerView view) : base (view)
        {
            JsonObject json = null;

            if (Session.AvailableAudioFx.TryGetValue (Player.AudioFx.AudioFxType.Equalizer, out json)) {
                // initialize
                view.EqualizerVisible = true;

                bool enabled = false;
                // enabled stays false when the key is absent, and that value still goes to
                // CreateEqualizer below.
                if (json.TryGetValue<bool> ("Enable", out enabled)) {
                    view.Enabled = enabled;
                }

                JsonArray presets = null;
                if (json.TryGetValue<JsonArray> ("PresetsNames", out presets) && presets.Count > 0) {
                    user_preset_position = presets.Count;
                    presets.Add ("User");
                    view.LoadPresetNames (presets.Select (p => { return (string) p; }).ToArray ());
                }

                int preset = 0;
                if (json.TryGetValue<int> ("UsePreset", out preset)) {
                    view.SetPreset (preset);
                }

                JsonArray center_freqs = null;
                if (json.TryGetValue<JsonArray> ("CenterFreqs", out center_freqs)) {
                    // The band count is set before the frequencies, the equalizer is created only
                    // after presets and ranges are known, and band levels are applied last, one
                    // per index.
                    view.SetNumberOfBands (center_freqs.Count);
                    view.SetCenterFreqs (center_freqs.Select (f => {  return (int) Convert.ToInt32(f); }).ToArray ());
                }

                JsonArray level_ranges = null;
                if (json.TryGetValue<JsonArray> ("LevelRange", out level_ranges)) {
                    view.SetLevelRange (Convert.ToInt16 (level_ranges [0]), Convert.ToInt16 (level_ranges [1]));
                }

                view.CreateEqualizer (enabled);

                JsonArray band_levels = null;
                if (json.TryGetValue<JsonArray> ("BandLevels", out band_levels)) {
                    for (int i = 0; i < band_levels.Count; i++) {
                        view.SetBandLevel (i, Convert.ToInt32 (band_levels [i]));
                    }
                }
            } else {
                view.EqualizerVisible = false;
            }

            view.PresetSelected += OnPresetSelected;
            view.EnabledActivated += OnEnabledActivated;
            view.BandLevelsChanged += OnBandLevelsChanged;
        }

        public override void Dispose ()
        {
            View.PresetSelected -= OnPresetSelected;
            View.EnabledActivated -= OnEnabledActivated;
            View.BandLevelsChanged -= OnBandLevelsChanged;
            SelbevioPlayerFrontend.SettingChanged -= SelbevioPlayerFrontend_SettingChanged;

            base.Dispose ();
        }

        void OnSettingsChanged ()
        {
            JsonObject json = new JsonObject ();
            json.Add ("Enable", View.Enabled);
            json.Add ("BandLevels", View.BandLevels);

            Session.SendFxChangedMessage (TAG, Player.AudioFx.AudioFxType.Equalizer, json);
        }

        void OnPresetSelected (object sender, PresetSelectedArgs args)
        {
            JsonObject json = new JsonObject ();
            json.Add("Enable", View.Enabled);
            // The preset is sent only while the equalizer is enabled; when disabled, only the flag
            // goes out.
            if (View.Enabled) {
                json.Add ("UsePreset", args.Value);
            }

            // The handler unsubscribes itself on the first AvailableAudioFx change, so the view
            // picks up the preset's band levels once.
            SelbevioPlayerFrontend.SettingChanged += SelbevioPlayerFrontend_SettingChanged;
            Session.SendFxChangedMessage (TAG, Player.AudioFx.AudioFxType.Equalizer, json);
        }

        void OnEnabledActivated (object sender, EqualizerEnabledArgs args)
        {
            View.SetPresetEnabled (args.Enabled);
            View.SetBandsEnabled (args.Enabled);

            OnSettingsChanged ();
        }

        void OnBandLevelsChanged (object sender, BandLevelChangedArgs args)
        {
            // Any manual band change moves the preset selector to User before the new levels are
            // sent.
            View.SetPreset (user_preset_position);

            OnSettingsChanged ();
        }

        void SelbevioPlayerFrontend_SettingChanged (object sender, SettingChangedArgs e)
        {
            // Other settings are ignored, and the handler stays subscribed until the
            // AvailableAudioFx change arrives.
            if (e.SettingName != "AvailableAudioFx") return;

            SelbevioPlayerFrontend.SettingChanged -= SelbevioPlayerFrontend_SettingChanged;

            JsonObject json = null;
            if (Session.AvailableAudioFx.TryGetValue (Player.AudioFx.AudioFxType.Equalizer, out json)) {
                JsonArray band_levels = null;
                if (json.TryGetValue<JsonArray> ("BandLevels", out band_levels)) {
                    for (int i = 0; i < band_levels.Count; i++) {
                        View.SetBandLevel (i, Convert.ToInt32 (band_levels [i]));
                    }
                }
            }
        }
    }
}
