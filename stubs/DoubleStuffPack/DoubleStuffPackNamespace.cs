// Stand-in for the DoubleStuffPack utility package's DoubleStuffPack namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace DoubleStuffPack
{
    internal static class DoubleStuffPackNamespace
    {
    }
}
