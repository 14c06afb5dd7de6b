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
    }

    public class AppleReceipt
    {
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
                if (type == 17)
                {
                    var r = new AppleInAppPurchaseReceipt();
                    // Only this one nested attribute is read into each purchase record; Unity
                    // IAP's AppleInAppPurchaseReceipt also has quantity, transaction identifier
                    // and date fields, which this stub's class lacks.
                    Attributes(value, (t, v) => { if (t == 1702) r.productID = Text(v); });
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

    }
}
