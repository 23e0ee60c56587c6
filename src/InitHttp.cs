/*
 * Declares InitHttp, an empty class in the TrackpadHttpResponse namespace.
 */
namespace TrackpadHttpResponse
{
    public class InitHttp
    {
    }
}
