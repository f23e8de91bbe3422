/*
 * Forms a resource identifier can take: a readable identifier or Base64.
 */
namespace Vernacular
{
    public enum ResourceIdType
    {
        ComprehensibleIdentifier,
        Base64
    }
}
