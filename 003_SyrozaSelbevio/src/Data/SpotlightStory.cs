using System;
using System.Collections.Generic;

using Hyena.Json;

using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data
{
    /// <summary>
    /// One card of the music feed: its kind and layout, the model it is about (the seed), the
    /// models it shows, its texts and its images.
    /// </summary>
    public class SpotlightStory
    {
        /// <summary>
        /// Builds a card from one entry of the feed's "items"; absent fields stay null and a card
        /// without "sources" shows none.
        /// </summary>
        public static SpotlightStory Create (JsonObject json)
        {
            var story = new SpotlightStory {
                CardType = json.GetValueOrDefault<string> ("cardType"),
                Template = json.GetValueOrDefault<string> ("template"),
                Name = json.GetValueOrDefault<string> ("name"),
                Description = json.GetValueOrDefault<string> ("description"),
                PrimaryTextString = json.GetValueOrDefault<string> ("primaryText"),
                SecondaryTextString = json.GetValueOrDefault<string> ("secondaryText"),
                SuggestionSourceString = json.GetValueOrDefault<string> ("suggestionSource"),
                IconUri = json.GetUri ("icon", true),
                LightIconUri = json.GetUri ("lightIcon", true),
                DarkIconUri = json.GetUri ("darkIcon", true),
                HeaderUri = json.GetUri ("headerIcon", true),
                ContentUri = json.GetUri ("contentIcon", true),
                StorySources = new List<ObjectModel> ()
            };

            var seed = json.GetValueOrDefault<JsonObject> ("seed");
            if (seed != null) {
                story.Seed = ModelFactory.Load<ObjectModel> (seed);
            }

            var sources = json.GetValueOrDefault<JsonArray> ("sources");
            if (sources != null) {
                foreach (var source in sources) {
                    story.StorySources.Add (ModelFactory.Load<ObjectModel> (source as JsonObject));
                }
            }
            return story;
        }

        public string CardType { get; private set; }
        public string Template { get; private set; }
        public ObjectModel Seed { get; private set; }
        public IList<ObjectModel> StorySources { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        public string PrimaryTextString { get; private set; }
        public string SecondaryTextString { get; private set; }
        public string SuggestionSourceString { get; private set; }
        public Uri IconUri { get; private set; }
        public Uri LightIconUri { get; private set; }
        public Uri DarkIconUri { get; private set; }
        public Uri HeaderUri { get; private set; }
        public Uri ContentUri { get; private set; }

        /// <summary>
        /// The card's image is the seed's own picture (a user or artist photo, which gets a
        /// shadow) unless the card is seeded by the signed-in user and is not a comment; the
        /// card's own icons are drawn flat.
        /// </summary>
        public bool StoryUriHasShadow ()
        {
            return (Seed is User || Seed is Artist) && (Seed != Session.CurrentUser || CardType == SpotlightTypes.COMMENT);
        }
    }
}
