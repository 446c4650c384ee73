// Stand-in for the Facebook SDK's Facebook.Unity.ILoginResult (the sign-in service is not here).
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
    }
}
