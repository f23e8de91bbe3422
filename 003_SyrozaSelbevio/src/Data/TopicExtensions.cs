/*
 * Builds a spotlight item for a topic. The general object helper fills the base fields, then a
 * non-null topic overrides the image, primary text and headline.
 */
namespace Syroza.Selbevio.Data
{
    using Syroza.Selbevio.UI.Presenters;

    public static class TopicExtensions
    {
        public static SpotlightContentItem GetSpotlightContentItem(this Topic topic)
        {
            SpotlightContentItem contentItem = ObjectModelExtensions.GetSpotlightContentItem(topic);

            if (topic == null)
                return contentItem;

            contentItem.ContentUri = topic.ImageUrl;
            contentItem.Primary = topic.GetPrimary();
            contentItem.Headline = topic.Headline;

            return contentItem;
        }
    }
}
