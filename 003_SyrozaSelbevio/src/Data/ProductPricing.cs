/*
 * Plain value types for a product's name, prices and id, and for a named feature's availability.
 */
namespace Syroza.Selbevio.Data
{
    public struct ProductPricing
    {
        public string Name;
        public string StandardPrice;
        public string Price;
        public string Id;
    }

    public struct ProductFeature
    {
        public string Title;
        public bool Available;
    }
}
