// Stand-in for Unity IAP's UnityEngine.Purchasing.IExtensionProvider (the billing service is not here): the game
// only keeps it, so it offers nothing.
namespace UnityEngine.Purchasing
{
    public interface IExtensionProvider
    {
    }
}
