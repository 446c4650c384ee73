// Stand-in for Unity IAP's UnityEngine.Purchasing.Security.AppleValidator (the billing service is not here): no
// receipt validates.
using System.Security;

namespace UnityEngine.Purchasing.Security
{
    public class AppleValidator
    {
        public AppleValidator(byte[] appleRootCertificate)
        {
        }

        public AppleReceipt Validate(byte[] receiptData)
        {
            throw new SecurityException("The receipt cannot be validated.");
        }
    }
}
