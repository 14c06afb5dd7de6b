/*
 * Flattens a store receipt JSON into a smaller shape for the purchase data. The outer receipt's
 * Payload is itself JSON holding a json string and a signature, and that json string is parsed
 * again for the purchase fields. FormatReceipt returns the flattened object, and
 * GetAndroidReceiptFormatedJson serializes it back to JSON. The Serializable classes below mirror
 * each nesting level for JsonUtility, which fills fields only where the JSON names match exactly.
 */
using UnityEngine;
using System;
using UnityEngine.Purchasing.Security;

public class AndroidReceiptWrapper
{
    public static string GetAndroidReceiptFormatedJson(string json) {
        return JsonUtility.ToJson(FormatReceipt(json));
    }
    public static AndroidReceiptFormated FormatReceipt(string json) {
        StoreReceipt receipt = JsonUtility.FromJson<StoreReceipt>(json);
        // Each level is a string field that holds JSON, so it must be parsed on its own before the
        // next level can be read.
        AndroidPayload androidPayload = JsonUtility.FromJson<AndroidPayload>(receipt.Payload);
        AndroidPayloadJson payloadJson = JsonUtility.FromJson<AndroidPayloadJson>(androidPayload.json);            

        AndroidReceiptFormated formated = new AndroidReceiptFormated {
            data = new AndroidReceiptData {
                orderId = payloadJson.orderId,
                autoRenewing = payloadJson.autoRenewing,
                packageName = payloadJson.packageName,
                productId= payloadJson.productId,
                purchaseState= payloadJson.purchaseState,
                purchaseTime= payloadJson.purchaseTime,
                purchaseToken = payloadJson.purchaseToken,
            },
            signature = androidPayload.signature
        };
        Debug.Log("IAP: Final formated data  - " + JsonUtility.ToJson(formated));
        return formated;
    }
}

[Serializable]
public class StoreReceipt
{
    public string Store;
    public string TransactionID;
    public string Payload;
}

[Serializable]
public class AndroidPayload
{
    public string json;
    public string signature;
}

[Serializable]
public class AndroidPayloadJson
{
    public string orderId;
    public string autoRenewing;
    public string packageName;
    public string productId;
    /// <summary>
    /// purchaseTime is a long and purchaseState an int here and in AndroidReceiptData, so the
    /// values pass through the copy unchanged.
    /// </summary>
    public long purchaseTime;
    public int purchaseState;
    public string purchaseToken;
}

[Serializable]
public class AndroidReceiptFormated
{
    public AndroidReceiptData data;
    public string signature;
}

[Serializable]
public class AndroidReceiptData 
{
    public string orderId;
    public string autoRenewing;
    public string packageName;
    public string productId;
    public int purchaseState;
    public long purchaseTime;
    public string purchaseToken;
}
