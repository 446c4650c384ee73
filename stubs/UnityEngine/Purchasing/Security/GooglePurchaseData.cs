// Stand-in for the Google Play receipt reader used with Unity IAP (UnityEngine.Purchasing.Security): reads the
// purchase data out of a Google Play receipt; parseResult is false when the receipt is missing or of another shape.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.Purchasing.Security
{
    public class GooglePurchaseData
    {
        public GooglePurchaseJson json;
        public bool parseResult;

        public GooglePurchaseData(string receipt)
        {
            if (string.IsNullOrEmpty(receipt))
            {
                return;
            }
            try
            {
                using var receiptDoc = JsonDocument.Parse(receipt);
                using var payloadDoc = JsonDocument.Parse(receiptDoc.RootElement.GetProperty("Payload").GetString());
                using var purchaseDoc = JsonDocument.Parse(payloadDoc.RootElement.GetProperty("json").GetString());
                var values = new Dictionary<string, string>();
                foreach (JsonProperty property in purchaseDoc.RootElement.EnumerateObject())
                {
                    values[property.Name] = property.Value.ValueKind == JsonValueKind.String ? property.Value.GetString() : property.Value.GetRawText();
                }
                json = new GooglePurchaseJson
                {
                    autoRenewing = values.GetValueOrDefault("autoRenewing"),
                    orderId = values.GetValueOrDefault("orderId"),
                    packageName = values.GetValueOrDefault("packageName"),
                    productId = values.GetValueOrDefault("productId"),
                    purchaseTime = values.GetValueOrDefault("purchaseTime"),
                    purchaseState = values.GetValueOrDefault("purchaseState"),
                    purchaseToken = values.GetValueOrDefault("purchaseToken"),
                };
                parseResult = true;
            }
            catch (Exception e) when (e is JsonException || e is KeyNotFoundException || e is InvalidOperationException || e is ArgumentNullException)
            {
            }
        }

        public class GooglePurchaseJson
        {
            public string autoRenewing;
            public string orderId;
            public string packageName;
            public string productId;
            public string purchaseTime;
            public string purchaseState;
            public string purchaseToken;
        }
    }
}
