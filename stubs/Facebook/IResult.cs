// Stand-in for the Facebook SDK's Facebook.Unity.IResult (the sign-in service is not here).
namespace Facebook.Unity
{
    public interface IResult
    {
        string RawResult { get; }

        string Error { get; }
    }
}
