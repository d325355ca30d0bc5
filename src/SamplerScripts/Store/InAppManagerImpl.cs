/*
 * Drives Unity IAP for the two premium subscriptions and keeps the unlocked set in InAppStorage in
 * step with server verification. The constructor creates the platform extension, which here is the
 * Android one, and starts UnityPurchasing. OnInitialized verifies any stored receipts, stores the
 * controller and resumes a Buy made before initialization. Buy records a Payment and starts the
 * purchase; ProcessPurchase matches the store callback back to that Payment by product ID and
 * posts its token for verification. The result goes through AndroidVerificatorHandler to Unlock
 * and Lock, which persist storage and raise events, and then to the Payment callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json.Linq;
using JetBrains.Annotations;
using BRAROTIA.GameEvent;
using SamplerScripts.Common;
using Config;
using SamplerScripts.Devices;
using Store;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Store.Android;

namespace SamplerScripts.Store
{
	[UsedImplicitly]
	public class InAppManagerImpl : InAppManager, IStoreListener
	{
		private const string EndAppId = "YOUR_END_APP_ID";
		private const string EndAppKey = "YOUR_END_APP_KEY";

		public event OnInAppsUnlocked OnInAppsUnlockedDelegate;
		public event OnInAppsLocked OnInAppsLockedDelegate;
		public event OnInAppInitialized OnInAppInitializedDelegate;

		/// <summary>
		/// Payments started by Buy that still await a store callback; they are matched by product
		/// ID, so two waiting buys of one product resolve in list order.
		/// </summary>
		private readonly List<Payment> _userProcessingPayments;
		/// <summary>
		/// Holds only the latest Buy issued before initialization; an earlier one is replaced and
		/// gets no callback.
		/// </summary>
		private Payment _pendingInitialisationPayment;
		/// <summary>
		/// Null until OnInitialized, and IsInitialized is defined by it.
		/// </summary>
		private IStoreController _controller;
		private readonly InAppReceiptVerificator _inAppReceiptVerificator;
		/// <summary>
		/// Shared by reference with the extension through SetPendingIndirectPayments, so both see
		/// the same list.
		/// </summary>
		private readonly List<Payment> _pendingIndirectPayments;
		/// <summary>
		/// Non-null while a batch is scheduled, which keeps a second coroutine from starting.
		/// </summary>
		private Coroutine _scheduleIndirectPaymentsProcessingRoutine;
		private readonly MonoBehaviour _monoBehaviour;
		private readonly InAppStorage _storage;
		private readonly FreeTrialLogger _freeTrialLogger;
		private readonly ConfigStorageContainer.ConfigStorage _configStoragePersistent;
		private readonly InAppManagerExtension _inAppManagerExtension;
		private DeviceManager _deviceManager;

		/// <summary>
		/// Either ID being unlocked counts as subscribed; AndroidVerificatorHandler checks them in
		/// this order.
		/// </summary>
		private static readonly string[] PremiumPassIds = {
			InAppConst.WeeklyPremiumPassId,
			InAppConst.AnuallyPremiumPassId
		};

		/// <summary>
		/// Storage and the extension are created before Initialize because the purchasing callbacks
		/// use both.
		/// </summary>
		public InAppManagerImpl(MonoBehaviour monoBehaviour, DeviceManager deviceManager, FreeTrialLogger freeTrialLogger, ConfigStorageContainer.ConfigStorage configStoragePersistent)
		{
			Precondition.CheckNotNull(monoBehaviour);
			Precondition.CheckNotNull(freeTrialLogger);
			Precondition.CheckNotNull(configStoragePersistent);
			Precondition.CheckNotNull(deviceManager);

			_monoBehaviour = monoBehaviour;
			_deviceManager = deviceManager;
			_freeTrialLogger = freeTrialLogger;
			_configStoragePersistent = configStoragePersistent;
			_inAppReceiptVerificator = new InAppReceiptVerificator();

			_userProcessingPayments = new List<Payment>();
			_pendingIndirectPayments = new List<Payment>();
			_storage = (InAppStorage) InAppStorage.LoadFromFile();
			_inAppManagerExtension = CreateInAppManagerExtension();
			_inAppManagerExtension.SetPendingIndirectPayments(_pendingIndirectPayments);

			Initialize();
		}

		/// <summary>
		/// Resolved through __Internal, meaning native code linked into the player rather than a
		/// separate library.
		/// </summary>
		[DllImport("__Internal")] 
		private static extern void unityPurchasingFinishTransaction (string productJson, string transactionId);

		public bool IsInitialized
		{
			get { return _controller != null; }
		}

		private void Initialize()
		{
			// Both passes are registered as subscriptions, so ProductForId finds only these two
			// IDs.
			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

			// Add multiple products.
			builder.AddProducts(new[]
			{
				new ProductDefinition(InAppConst.WeeklyPremiumPassId, ProductType.Subscription),
				new ProductDefinition(InAppConst.AnuallyPremiumPassId, ProductType.Subscription)
			});

			// Returns at once; OnInitialized or OnInitializeFailed is called later with this
			// object as the listener.
			UnityPurchasing.Initialize(this, builder);
		}

		public bool IsSubscribe()
		{
			// True if the persisted config records a won subscription or storage holds either pass
			// ID; storage holding only the annual ID gives true even before the store initializes.
			return HasWonSubscription() || _storage.UnlockedIaPs.Any(c => PremiumPassIds.Contains(c));
		}

		public bool HasWonSubscription()
		{
			var configContainer = _configStoragePersistent.GetConfig();
			return configContainer != null && configContainer.HasWonSubscriptionValue;
		}

		[CanBeNull]
		public Product ProductForId(string id)
		{
			// Null before initialization and for any ID not registered in Initialize.
			return IsInitialized ? _controller.products.WithID(id) : null;
		}

		public void Restore(Action<bool> callback)
		{
			_inAppManagerExtension.Restore(callback);
		}

		public void VerifySubscription()
		{
		}

		[CanBeNull]
		public InAppData Buy(string productId, Action<Payment.Result> callback = null)
		{
			return Buy(new Payment(productId, callback));
		}

		[CanBeNull]
		private InAppData Buy(Payment payment)
		{
			// Checks run in order: offline fails at once and shows a dialog, not initialized
			// defers the payment with no callback yet, and an unknown or unavailable product
			// fails.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				DisplayNoInternetDialog();
				payment.OnFailure();
				return null;
			}

			if (!IsInitialized)
			{
				// Replayed from OnInitialized; null is returned because no price is known yet.
				_pendingInitialisationPayment = payment;
				return null;
			}

			var product = ProductForId(payment.ProductId);
			
			if (product == null || !product.availableToPurchase)
			{
				payment.OnFailure();
				return null;
			}

			// Registered before InitiatePurchase so that ProcessPurchase or OnPurchaseFailed can
			// find it by product ID.
			_userProcessingPayments.Add(payment);

			_controller.InitiatePurchase(product);

			var metadata = product.metadata;
			// Example: a localized price of 4.99 (decimal) in EUR yields InAppData(id, "EUR",
			// 4.99f); the cast to float can lose decimal precision.
			var inAppData = new InAppData(payment.ProductId, metadata.isoCurrencyCode, (float) metadata.localizedPrice);

			return inAppData;
		}

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			// Each product holding a receipt is parsed as a Google Play receipt and reported
			// through the extension, then all are verified in one request.
			List<GooglePlaySubInfos> subsInfos = new List<GooglePlaySubInfos>();
			foreach (var product in controller.products.all)
			{
				if(!String.IsNullOrEmpty(product.receipt))
				{
					GooglePlaySubInfos googlePlaySubInfos = GooglePlaySubInfos.GetGooglePlaySubInfosFromJsonString(product.receipt);
					subsInfos.Add(googlePlaySubInfos);
					_inAppManagerExtension.SendTransactionEvents(googlePlaySubInfos.Sku, googlePlaySubInfos.PurchaseToken);
				}
			}
			// With no receipts, the passes are locked unless a won subscription is recorded; with
			// receipts, locking waits for the server answer.
			if (subsInfos.Count > 0)
			{
				var verificator = GetBRAROTIAGooglePlaySubscriptionVerificator(_monoBehaviour);
				verificator.VerifySubscription(subsInfos, AndroidVerificatorHandler);
			}
			else if (!HasWonSubscription())
			{
				LockAllProducts();
			}
			// Set after the receipt scan, so IsInitialized is still false during the scan and
			// already true when the delegate runs.
			_controller = controller;
			_inAppManagerExtension.SetExtensions(extensions);
			if (OnInAppInitializedDelegate != null)
			{
				OnInAppInitializedDelegate();
			}

			// A buy made before initialisation goes on now.
			if (_pendingInitialisationPayment != null)
			{
				// Cleared before replaying so the payment runs only once; Buy can still fail it,
				// for example when offline.
				var payment = _pendingInitialisationPayment;
				_pendingInitialisationPayment = null;
				Buy(payment);
			}
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
		}

		/// <summary>
		/// Fails the first payment waiting on this product; First throws when none matches, and the
		/// catch ignores that case.
		/// </summary>
		public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
		{
			try
			{
				var payment = _userProcessingPayments.First(c => i.definition.id == c.ProductId);

				_userProcessingPayments.Remove(payment);
				payment.OnFailure();
			}
			catch
			{}
		}

		/// <summary>
		/// Any exception, including no matching Payment or a receipt that GetTransactionId cannot
		/// parse, is caught and the purchase is returned as Complete.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			try
			{
				var payment = _userProcessingPayments.First(c => e.purchasedProduct.definition.id == c.ProductId);
				payment.TransactionId = _inAppManagerExtension.GetTransactionId(e);
				return ProcessUserInitiatedPurchase(payment);
			}
			catch
			{
				return PurchaseProcessingResult.Complete;
			}
		}

		/// <summary>
		/// Every user purchase goes through the Android verification path.
		/// </summary>
		private PurchaseProcessingResult ProcessUserInitiatedPurchase(Payment payment)
		{
			return ProcessUserInitiatedPurchaseAndroid(payment);
		}

		private PurchaseProcessingResult ProcessUserInitiatedPurchaseIOS(Payment payment)
		{

			_inAppReceiptVerificator.Verify(Validator(), verifResult =>
			{
				_userProcessingPayments.Remove(payment);

				ConfirmPurchase(payment, verifResult);
				_inAppManagerExtension.SendTransactionEvents(null,null);
			});
			return PurchaseProcessingResult.Pending;
		}

		/// <summary>
		/// Returns Complete at once, before the server answers; the Payment callback fires later
		/// from the request coroutine.
		/// </summary>
		private PurchaseProcessingResult ProcessUserInitiatedPurchaseAndroid(Payment payment)
		{
			// Removed up front; from here on the Payment lives only in the closure below.
			_userProcessingPayments.Remove(payment);

			var verificator = GetBRAROTIAGooglePlaySubscriptionVerificator(_monoBehaviour);
			// TransactionId holds the purchase token set in ProcessPurchase and is sent as the
			// token for this SKU.
			var googlePlaySubInfos = new GooglePlaySubInfos(payment.ProductId, payment.TransactionId);
			verificator.VerifySubscription(new List<GooglePlaySubInfos> {googlePlaySubInfos}, verifResult =>
			{
				AndroidVerificatorHandler(verifResult);

				bool validated;
				// Success needs this product's own entry to be true; an answer without this SKU
				// counts as failure.
				if (verifResult.TryGetValue(payment.ProductId, out validated) && validated)
				{
					payment.OnSuccess();
				}
				else
				{
					payment.OnFailure();
				}
			});
			// Sent right after the request starts, without waiting for its answer.
			_inAppManagerExtension.SendTransactionEvents(payment.ProductId,payment.TransactionId);
			return PurchaseProcessingResult.Complete;
		}

		private void ConfirmPurchase(Payment payment, VerifyReceiptResult verifyReceiptResult)
		{
			var verifyResult = new Dictionary<string, bool>();
			verifyResult.Add(payment.ProductId, true);
			AndroidVerificatorHandler(verifyResult);

			payment.OnSuccess();
		}

		/// <summary>
		/// Scans IDs in PremiumPassIds order, unlocking the first one validated true and stopping;
		/// IDs before it are locked and IDs after it are left as they are. Example: {annual: true}
		/// locks weekly, then unlocks annual; {weekly: true} unlocks weekly and leaves annual
		/// untouched; an empty result locks both.
		/// </summary>
		private void AndroidVerificatorHandler(Dictionary<string, bool> verifResult)
		{
			foreach (var subId in PremiumPassIds)
			{
				if (verifResult.ContainsKey(subId) && verifResult[subId])
				{
					Unlock(subId);
					break;
				}
				else
				{
					Lock(subId);
				}
			}
		}

		private void IOSVerificatorHandler(Payment payment, VerifyReceiptResult verifyReceiptResult)
		{
			unityPurchasingFinishTransaction(String.Empty, payment.TransactionId);

			if (!verifyReceiptResult.IsValide() && verifyReceiptResult.IsExplicitWrong())
			{
				Lock(payment.ProductId);
				payment.OnFailure();
				return;
			}

			if (PremiumPassIds.Contains(payment.ProductId))
			{
				var subscriptionResult = HandleMainSubscriptionGroupeAvailability(verifyReceiptResult.ReceiptInfo, payment.ProductId);
				if (subscriptionResult.HasSubsciription)
				{
					_freeTrialLogger.HandleReceipt(verifyReceiptResult);
					payment.OnSuccess();
				}
				else
				{
					payment.OnFailure();
				}
			}
			else
			{
				Unlock(payment.ProductId);
				payment.OnSuccess();
			}
		}

		private VerifySubscriptionResult HandleMainSubscriptionGroupeAvailability(JToken receiptInfo, string abonementOptionIdentifier = null)
		{
			return HandleSubscriptionGroupeAvailability(receiptInfo, PremiumPassIds, abonementOptionIdentifier);
		}

		private VerifySubscriptionResult HandleSubscriptionGroupeAvailability(JToken receiptInfo, string[] groupeIds, string subscriptionOptionIdentifier)
		{
			var subscriptionResult = _inAppReceiptVerificator.VerifySubscriptions(groupeIds, receiptInfo);

			if (!subscriptionResult.HasSubsciription)
			{
				LockAllProducts();
			}
			else if (!IsSubscribe())
			{
				if (subscriptionOptionIdentifier == null)
				{
					// select default subscription option
					Unlock(InAppConst.WeeklyPremiumPassId);
				}
				else
				{
					Unlock(subscriptionOptionIdentifier);
				}
			}

			return subscriptionResult;
		}

		private PurchaseProcessingResult AddDiffedPurchaseFromProcessing(Payment payment)
		{
			_pendingIndirectPayments.Add(payment);
			if (_scheduleIndirectPaymentsProcessingRoutine == null)
			{
				_scheduleIndirectPaymentsProcessingRoutine = _monoBehaviour.StartCoroutine(ScheduleIndirectPaymentsProcessing());
			}

			return PurchaseProcessingResult.Pending;
		}

		private IEnumerator ScheduleIndirectPaymentsProcessing()
		{
			yield return new WaitForSeconds(0.5f);
			_scheduleIndirectPaymentsProcessingRoutine = null;
			ProcessPendingIndirectPayments(_pendingIndirectPayments.ToArray());
			_pendingIndirectPayments.Clear();
		}

		private void ProcessPendingIndirectPayments(Payment[] payments)
		{
			_inAppReceiptVerificator.Verify(Validator(), verifResult =>
			{
				foreach (var payment in payments)
				{
					ConfirmPurchase(payment, verifResult);
				}

				_inAppManagerExtension.RestoreCompleted(true);
				_inAppManagerExtension.SendTransactionEvents(null,null);
			});
		}

		private IReceiptValidator Validator()
		{
			return _inAppManagerExtension.Validator(_monoBehaviour, _deviceManager, EndAppId, EndAppKey);
		}

		/// <summary>
		/// Saves only when the set changes, but raises the unlocked event every time, so listeners
		/// also hear repeated unlocks.
		/// </summary>
		private void Unlock(string productId)
		{
			if (!_storage.UnlockedIaPs.Contains(productId))
			{
				_storage.UnlockedIaPs.Add(productId);
				_storage.SaveToFile();
            }
			
			if (OnInAppsUnlockedDelegate != null)
			{
				OnInAppsUnlockedDelegate(productId);
			}
		}

		/// <summary>
		/// Saves only when the ID was present, but raises the locked event on every call.
		/// </summary>
		private void Lock(string productId)
		{
			if (_storage.UnlockedIaPs.Contains(productId))
			{
				_storage.UnlockedIaPs.Remove(productId);
				_storage.SaveToFile();
			}
			
			if (OnInAppsLockedDelegate != null)
			{
				OnInAppsLockedDelegate(productId);
			}
		}

		/// <summary>
		/// Locks every premium pass, raising one locked event for each.
		/// </summary>
		private void LockAllProducts()
		{
			foreach (var id in PremiumPassIds)
			{
				Lock(id);
			}
		}
		
		/// <summary>
		/// A new verificator for each call, built with the current installation ID and an empty end
		/// installation ID.
		/// </summary>
		private static BRAROTIAGooglePlaySubscriptionVerificator GetBRAROTIAGooglePlaySubscriptionVerificator(MonoBehaviour monoBehaviour)
		{
			var eventInstallationId = GameEventSender.Instance().InstallationId;

			return new BRAROTIAGooglePlaySubscriptionVerificator(monoBehaviour, EndAppId, EndAppKey, eventInstallationId, string.Empty);
		}
		/// <summary>
		/// The single OK action runs an empty callback.
		/// </summary>
		private static void DisplayNoInternetDialog()
		{
			var noInternetPopup = new MNPopup("No internet connection", "Connect to internet and try again.");
			noInternetPopup.AddAction("OK", () => { });
			noInternetPopup.Show();
		}
		
		/// <summary>
		/// The Android extension is returned here whatever the platform.
		/// </summary>
		private static InAppManagerExtension CreateInAppManagerExtension()
		{
			return new InAppManagerExtensionAndroid();
		}
	}
}
