// Stand-in for the Facebook SDK's Facebook.Unity.IGraphResult (the sign-in service is not here).
namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
    }
}
