using JetBrains.Annotations;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Common;
using SamplerScripts.Event;
using SamplerScripts.PadScene;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace SamplerScripts.Store
{
    /// <summary>
    /// The store: weekly and annual subscription prices with their buy buttons, a restore button
    /// and a close button. Each opening and each way out is sent as a store event.
    /// </summary>
    public class StoreScreen : ScreenBehaviour, StoreView
    {
        [SerializeField] private Text _weekPriceText;
        [SerializeField] private Text _annualPriceText;

        private EventManager _eventManager;
        private InAppManager _inAppManager;

        private void Start()
        {
            _eventManager = ApplicationGraph.GetEventManager();
            _inAppManager = PadSceneGraph.GetInappManager();
        }

        /// <summary>
        /// The origin names the place the store was opened from, as sent with the open event.
        /// Prices are read again at each opening, so they appear once billing is initialised.
        /// </summary>
        public void Show(string origin, TransitionOrientation orientation)
        {
            _eventManager.SendStoreScreenOpen(origin);
            DisplayPrices(_inAppManager.ProductForId(InAppConst.WeeklyPremiumPassId),
                _inAppManager.ProductForId(InAppConst.AnuallyPremiumPassId));
            base.Show(orientation);
        }

        [UsedImplicitly]
        public void OnBuyWeeklyButtonClicked()
        {
            Buy(InAppConst.WeeklyPremiumPassId, SendStoreScreenDismissEnum.BuyCompletedWeek);
        }

        [UsedImplicitly]
        public void OnBuyAnnualButtonClicked()
        {
            Buy(InAppConst.AnuallyPremiumPassId, SendStoreScreenDismissEnum.BuyCompletedYear);
        }

        /// <summary>
        /// A failed restore leaves the screen open.
        /// </summary>
        [UsedImplicitly]
        public void OnRestoreButtonClicked()
        {
            _inAppManager.Restore(isSuccess =>
            {
                if (isSuccess)
                {
                    _eventManager.SendStoreScreenDismiss(SendStoreScreenDismissEnum.RestoreSuccess);
                    HideScreen();
                }
            });
        }

        [UsedImplicitly]
        public void OnCloseButtonClicked()
        {
            _eventManager.SendStoreScreenDismiss(SendStoreScreenDismissEnum.CloseButton);
            HideScreen();
        }

        #region StoreView implementation

        public void HideScreen()
        {
            Hide();
        }

        /// <summary>
        /// A null product (billing not initialised) shows no price.
        /// </summary>
        public void DisplayPrices([CanBeNull] Product weekProduct, [CanBeNull] Product annualProduct)
        {
            _weekPriceText.text = PriceText(weekProduct);
            _annualPriceText.text = PriceText(annualProduct);
        }

        #endregion

        /// <summary>
        /// Failure leaves the screen open so the user can retry or close it. Buy may return null,
        /// in which case no buy-clicked event is sent.
        /// </summary>
        private void Buy(string productId, SendStoreScreenDismissEnum dismissOnSuccess)
        {
            InAppData data = _inAppManager.Buy(productId, result =>
            {
                if (result.IsSuccess)
                {
                    _eventManager.SendStoreScreenDismiss(dismissOnSuccess);
                    HideScreen();
                }
            });

            if (data != null)
            {
                _eventManager.SendBuyClicked(SendBuyClickedEnum.Store, data.ProductId, data.CurrencyCode, data.Price);
            }
        }

        private static string PriceText([CanBeNull] Product product)
        {
            return product != null ? product.metadata.localizedPriceString : string.Empty;
        }
    }
}
