/*
 * Serializable data holders for a Google Play purchase receipt: the transaction id and raw
 * payload, a container for a json string, and the payload's package name, product id and purchase
 * token.
 */
using System;
using UnityEngine;

namespace Store.Android
{
  [Serializable]
  public class BRAROTIAGooglePlayReceipt
  {
    [SerializeField] public string TransactionID;
    [SerializeField] public string Payload;

    public BRAROTIAGooglePlayReceiptPayload ReceiptPayload;
  }

  [Serializable]
  public class BRAROTIAGooglePlayReceiptPayloadContainer
  {
    [SerializeField] public string json;
  }

  [Serializable]
  public class BRAROTIAGooglePlayReceiptPayload
  {
    [SerializeField] public string packageName;
    [SerializeField] public string productId;
    [SerializeField] public string purchaseToken;
  }
}
