// Stand-in for the Facebook SDK's result objects (Facebook.Unity): the answer handed to a log-in or Graph API callback.
namespace Facebook.Unity
{
    class FacebookResult : ILoginResult, IGraphResult
    {
        internal FacebookResult(string rawResult, string error)
        {
            RawResult = rawResult;
            Error = error;
        }

        public string RawResult { get; }

        public string Error { get; }
    }
}
