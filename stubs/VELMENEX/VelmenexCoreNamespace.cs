// Stand-in for the VELMENEX core package's VELMENEX.core namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace VELMENEX.core
{
    internal static class VelmenexCoreNamespace
    {
    }
}
