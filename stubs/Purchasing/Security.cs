// Stand-in for Unity IAP's UnityEngine.Purchasing.Security Apple receipt parser (reads Apple's PKCS#7 receipt ASN.1; no signature check).
using System;
using System.Collections.Generic;
using System.Formats.Asn1;
using System.Globalization;
using System.Text;

namespace UnityEngine.Purchasing.Security
{
    public class AppleInAppPurchaseReceipt
    {
        public string productID { get; internal set; }
        public string transactionID { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public int quantity { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public DateTime originalPurchaseDate { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
    }

    public class AppleReceipt
    {
        public string bundleID { get; internal set; }
        public string appVersion { get; internal set; }
        public AppleInAppPurchaseReceipt[] inAppPurchaseReceipts { get; internal set; }
    }

    public class AppleReceiptParser
    {
        public AppleReceipt Parse(byte[] receiptData)
        {
            var content = new AsnReader(receiptData, AsnEncodingRules.BER).ReadSequence();
            content.ReadObjectIdentifier();
            var signed = content.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)).ReadSequence();
            signed.ReadInteger();
            signed.ReadSetOf();
            var encap = signed.ReadSequence();
            encap.ReadObjectIdentifier();
            byte[] payload = encap.ReadSequence(new Asn1Tag(TagClass.ContextSpecific, 0)).ReadOctetString();

            var receipt = new AppleReceipt();
            var items = new List<AppleInAppPurchaseReceipt>();
            Attributes(payload, (type, value) =>
            {
                if (type == 2) receipt.bundleID = Text(value);
                else if (type == 3) receipt.appVersion = Text(value);
                else if (type == 17)
                {
                    var r = new AppleInAppPurchaseReceipt();
                    Attributes(value, (t, v) =>
                    {
                        switch (t)
                        {
                            case 1701: r.quantity = (int)new AsnReader(v, AsnEncodingRules.BER).ReadInteger(); break;
                            case 1702: r.productID = Text(v); break;
                            case 1703: r.transactionID = Text(v); break;
                            case 1705: r.originalTransactionIdentifier = Text(v); break;
                            case 1704: r.purchaseDate = Date(v); break;
                            case 1706: r.originalPurchaseDate = Date(v); break;
                            case 1708: r.subscriptionExpirationDate = Date(v); break;
                            case 1712: r.cancellationDate = Date(v); break;
                        }
                    });
                    items.Add(r);
                }
            });
            receipt.inAppPurchaseReceipts = items.ToArray();
            return receipt;
        }

        static void Attributes(byte[] set, Action<int, byte[]> each)
        {
            var s = new AsnReader(set, AsnEncodingRules.BER).ReadSetOf(skipSortOrderValidation: true);
            while (s.HasData)
            {
                var a = s.ReadSequence();
                int type = (int)a.ReadInteger();
                a.ReadInteger();
                each(type, a.ReadOctetString());
            }
        }

        static string Text(byte[] v)
        {
            var r = new AsnReader(v, AsnEncodingRules.BER);
            return r.ReadCharacterString(r.PeekTag().TagValue == (int)UniversalTagNumber.IA5String ? UniversalTagNumber.IA5String : UniversalTagNumber.UTF8String);
        }

        static DateTime Date(byte[] v)
        {
            string s = Text(v);
            return string.IsNullOrEmpty(s) ? DateTime.MinValue : DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
