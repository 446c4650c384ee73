// Stand-in for the Facebook SDK's Facebook.Unity.HttpMethod (the sign-in service is not here).
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }
}
