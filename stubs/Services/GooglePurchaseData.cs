// Stand-in for the Google Play receipt parser (GooglePurchaseData): reads the purchase JSON and signature from Unity's receipt.
using Newtonsoft.Json.Linq;

public class GooglePurchaseData
{
    public string inAppPurchaseData;
    public string inAppDataSignature;

    public GooglePurchaseData(string receipt)
    {
        JObject payload = JObject.Parse((string)JObject.Parse(receipt)["Payload"]);
        inAppPurchaseData = (string)payload["json"];
        inAppDataSignature = (string)payload["signature"];
    }
}
