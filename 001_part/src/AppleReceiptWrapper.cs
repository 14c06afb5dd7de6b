/*
 * Reads a store receipt JSON, decodes its Payload from Base64, parses those bytes with Unity's
 * Apple receipt parser and returns only the in-app purchase entries.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing.Security;

public class AppleReceiptWrapper
{
    public static AppleInAppPurchaseReceipt[] GetAppleReceiptFormated(string json)
    {
        StoreReceipt receipt = JsonUtility.FromJson<StoreReceipt>(json);

        byte[] data = System.Convert.FromBase64String(receipt.Payload);
        AppleReceipt formated = new AppleReceiptParser().Parse(data);
        
        return formated.inAppPurchaseReceipts;
    }
    
}
