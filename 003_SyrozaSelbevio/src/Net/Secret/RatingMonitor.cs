/*
 * Decides when to ask subscribers to rate the app, storing the next allowed prompt time in
 * settings under one key. MaybeDisplayDialog returns early when the service is unreachable or the
 * user is neither a subscriber nor comped unlimited. The first eligible call with no stored date
 * schedules the prompt five days out instead of showing it. Later calls show the dialog once
 * UtcNow reaches that date. Rate and "No, thanks" store DateTime.MaxValue, which UtcNow never
 * reaches, so the dialog never shows again; "Remind me later" pushes the date 14 days ahead. For
 * example: first call on day 0 stores day 5; a call on day 6 shows the dialog; "remind me later"
 * moves it to day 20.
 */
using System;
using System.Collections.Generic;

using Hyena;

using Syroza.Selbevio.UI;
using Syroza.Settings;

using Vernacular;

namespace Syroza.Selbevio.Net.Secret
{
    public class RatingMonitor
    {
        private const string SettingsDateKey = "RatingDialogDate";
        private readonly TimeSpan DelayInterval = TimeSpan.FromDays(5.0);
        private readonly TimeSpan RemindLaterInterval = TimeSpan.FromDays(14.0);

        private readonly SessionImplementationBase session;
        private readonly ISettings settings;
        private readonly DialogManagerImplementationBase dialog_manager;
        private readonly Action rate_Callback;

        /// <summary>
        /// Uses the global session, settings and dialog manager; the other constructor allows
        /// substitutes.
        /// </summary>
        public RatingMonitor(Action rateCallback)
            : this(rateCallback, Session.Implementation, Services.Settings, ImplementationContainer<DialogManagerImplementationBase>.Implementation)
        { }

        public RatingMonitor(Action rateCallback,                                   
                             SessionImplementationBase session,
                             ISettings settings,
                             DialogManagerImplementationBase dialog_manager)
        {
            // Each null argument throws ArgumentNullException without a parameter name.
            if (rateCallback == null) throw new ArgumentNullException();
            if (session == null) throw new ArgumentNullException();
            if (settings == null) throw new ArgumentNullException();
            if (dialog_manager == null) throw new ArgumentNullException();

            this.rate_Callback = rateCallback;
            
            this.session = session;
            this.settings = settings;
            this.dialog_manager = dialog_manager;
        }

        public void MaybeDisplayDialog()
        {
            if (!session.IsSelbevioServiceAccessible)
            {
                return;
            }

            var user = session.CurrentUser;

            // Ineligible users return before settings are touched, so the five-day delay starts
            // from the first call made while eligible.
            if (user == null || (!user.IsSubscriber && !user.IsCompedUnlimited))
            {
                return;
            }

            DateTime date;

            if (settings.TryGetValue(SettingsDateKey, out date))
            {
                // Dismissing the dialog without pressing a button leaves the date in the past, so
                // the next call shows it again.
                if (DateTime.UtcNow >= date)
                {
                    DisplayDialog();
                }
            }
            else
            {
                settings.Set(SettingsDateKey, DateTime.UtcNow + DelayInterval);
            }
        }

        private void DisplayDialog()
        {
            // Neutral is rate, Negative is remind later, Positive is decline; each button's
            // handler writes the next prompt date itself.
            var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>
            {
                {
                    DialogButtonType.Neutral, new DialogButtonAttributes
                    {
                        Title = Catalog.GetString("Rate [product_name]"),
                        Activated = (sender, args) =>
                        {
                            // MaxValue disables the prompt for good before the rate callback runs.
                            settings.Set(SettingsDateKey, DateTime.MaxValue);
                            rate_Callback();
                        },
                    }
                },
                {
                    DialogButtonType.Negative, new DialogButtonAttributes
                    {
                        Title = Catalog.GetString("Remind me later"),
                        Activated = (sender, args) =>
                        {
                            settings.Set(SettingsDateKey, DateTime.UtcNow + RemindLaterInterval);
                        },
                    }
                },
                {
                    DialogButtonType.Positive, new DialogButtonAttributes
                    {
                        Title = Catalog.GetString("No, thanks"),
                        Activated = (sender, args) =>
                        {
                            settings.Set(SettingsDateKey, DateTime.MaxValue);
                        },
                    }
                },
            };

            dialog_manager.Show(Catalog.GetString("Enjoying the Music?"),
                                Catalog.GetString("Take a moment to rate [product_name]."),
                                buttons,
                                null,
                                true);
        }
    }
}
