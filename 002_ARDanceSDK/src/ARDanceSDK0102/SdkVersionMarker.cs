/*
 * Declares SdkVersionMarker, an empty class with no members, in namespace ARDanceSDK0102.
 */
namespace ARDanceSDK0102
{
    public class SdkVersionMarker
    {
    }
}
