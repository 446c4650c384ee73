// Stand-in for the cross-promotion plugin's CrossLinkUtils.MeldeTro.DependencyStuff namespace (it is not here):
// the game only names the namespace in `using` lines and calls nothing in it, so this empty type makes it exist.
namespace CrossLinkUtils.MeldeTro.DependencyStuff
{
    internal static class DependencyStuffNamespace
    {
    }
}
