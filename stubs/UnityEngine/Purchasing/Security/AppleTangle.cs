// Stand-in for Unity IAP's obfuscated Apple key data (UnityEngine.Purchasing.Security.AppleTangle): there is no key.
namespace UnityEngine.Purchasing.Security
{
    public static class AppleTangle
    {
        public static byte[] Data()
        {
            return new byte[0];
        }
    }
}
