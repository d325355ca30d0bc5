/*
 * Holds one Google Play SKU with its purchase token, and can extract both from a Unity IAP receipt
 * string by unwrapping three JSON layers: the receipt's Payload, then that payload's json field,
 * then the productId and purchaseToken inside it.
 */
namespace Store.Android
{
	public class GooglePlaySubInfos
	{
		public readonly string Sku;
		public readonly string PurchaseToken;

		public GooglePlaySubInfos(string sku, string purchaseToken)
		{
			Sku = sku;
			PurchaseToken = purchaseToken;
		}

		/// <summary>
		/// Used for stored receipts at initialization and for the receipt of each new purchase.
		/// </summary>
		public static GooglePlaySubInfos GetGooglePlaySubInfosFromJsonString(string json)
		{
			var googlePlayReceiptContainer = UnityEngine.JsonUtility.FromJson<BRAROTIAGooglePlayReceipt>(json);
			var googlePlayReceiptPayloadContainer = UnityEngine.JsonUtility.FromJson<BRAROTIAGooglePlayReceiptPayloadContainer>(googlePlayReceiptContainer.Payload);

			googlePlayReceiptContainer.ReceiptPayload = UnityEngine.JsonUtility.FromJson<BRAROTIAGooglePlayReceiptPayload>(googlePlayReceiptPayloadContainer.json);

			return new GooglePlaySubInfos(googlePlayReceiptContainer.ReceiptPayload.productId, googlePlayReceiptContainer.ReceiptPayload.purchaseToken);

		}
	}

}
