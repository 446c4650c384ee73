// Stand-in for the Boomlagoon JSON package's Boomlagoon.JSON namespace (the package is not here): the game only names
// the namespace in `using` lines and calls nothing in it, so this empty type only makes the namespace exist.
namespace Boomlagoon.JSON
{
    internal static class BoomlagoonJsonNamespace
    {
    }
}
