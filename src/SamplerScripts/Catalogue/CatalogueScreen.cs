/*
 * Catalogue screen that lists every sample pack, adds a footer, and turns row actions into its own
 * events for whoever drives navigation. Start fills the list through the item binder, then gives
 * the binder this screen's handlers. It shows the premium button only while there is no
 * subscription, and resyncs it when in-app purchases lock or unlock. Hiding the screen stops any
 * running preview. The play action reports the pack load to the event manager after raising
 * PlayButtonClickedEvent.
 */
using System;
using SamplerScripts.Common;
using SamplerScripts.Sample;
using SamplerScripts.Audio.Preview;
using SamplerScripts.Event;
using SamplerScripts.PadScene;
using JetBrains.Annotations;
using BRAROTIA.Labs.UI.ListView;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Store;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Catalogue
{
    public class CatalogueScreen : ScreenBehaviour
    {
        public StaticListView InternalStaticListView;
        public CatalogueItemBinder InternalCatalogueItemBinder;
        public CatalogueFooterBinder InternalCatalogueFooterBinder;
        public string InternalFooterText;
        [SerializeField]
        private Button _premiumButton;
        private PreviewManager _previewManager;
        private EventManager _eventManager;
        
        private InAppManager _inappManager;

        public event Action VipButtonClickedEvent;
        public event Action BackButtonClickedEvent;
        public event Action<SamplePack> LessonButtonClickedEvent;
        public event Action<SamplePack> GetPremiumButtonClickedEvent;
        public event Action<SamplePack> PlayButtonClickedEvent;

        /// <summary>
        /// The binder's actions are set after Populate; this works because the binder reads them
        /// only when a row button is clicked.
        /// </summary>
        private void Start()
        {
            SampleManager sampleManager = PadSceneGraph.GetSampleManager();
            _previewManager = PadSceneGraph.GetPreviewManager();
            _eventManager = ApplicationGraph.GetEventManager();
            _inappManager = PadSceneGraph.GetInappManager();
            var allSamplePacks = sampleManager.GetAllSamplePacks();
            InternalStaticListView.Populate(InternalCatalogueItemBinder, allSamplePacks);
            InternalStaticListView.AddFooter(InternalCatalogueFooterBinder, InternalFooterText);
            InternalCatalogueItemBinder.SetOnSamplePackPlayAction(OnSamplePackClickAction);
            InternalCatalogueItemBinder.SetOnSamplePackLessonAction(OnSamplePackLessonAction);
            InternalCatalogueItemBinder.SetOnSamplePackPremiumAction(OnSamplePackPremiumAction);
            InternalCatalogueItemBinder.SetOnSamplePackVipAction(OnSamplePackVipAction);

            SyncUiVisibilityWithSubscription();
            // Subscribed in Start and removed in OnDestroy, so the handlers stay attached for as
            // long as the screen exists.
            _inappManager.OnInAppsLockedDelegate += InAppManagerOnSubscriptionLocked;
            _inappManager.OnInAppsUnlockedDelegate += InAppManagerOnSubscriptionUnlocked;
        }

        private void OnDestroy()
        {
            _inappManager.OnInAppsLockedDelegate -= InAppManagerOnSubscriptionLocked;
            _inappManager.OnInAppsUnlockedDelegate -= InAppManagerOnSubscriptionUnlocked;
        }

        private void OnSamplePackLessonAction(SamplePack samplePack)
        {
            if (LessonButtonClickedEvent != null)
            {
                LessonButtonClickedEvent(samplePack);
            }
        }

        private void OnSamplePackClickAction(SamplePack samplePack)
        {
            if (PlayButtonClickedEvent != null)
            {
                PlayButtonClickedEvent(samplePack);
            }

            // Sent after the event's handlers have run, on every play click.
            _eventManager.SendCatalogueScreenPackLoad(samplePack);
        }

        private void OnSamplePackPremiumAction(SamplePack samplePack)
        {
            if (GetPremiumButtonClickedEvent != null)
            {
                GetPremiumButtonClickedEvent(samplePack);
            }
        }

        /// <summary>
        /// Row VIP clicks and the screen's own VIP button raise the same event.
        /// </summary>
        private void OnSamplePackVipAction()
        {
            if (VipButtonClickedEvent != null)
            {
                VipButtonClickedEvent();
            }
        }

        /// <summary>
        /// When nothing is in preview, the null pack matches the null state in StopPreview, so
        /// music is still stopped and listeners receive null.
        /// </summary>
        protected override void OnScreenHidden()
        {
            base.OnScreenHidden();
            SamplePack samplePackInPreview = _previewManager.GetSamplePackInPreview();
            _previewManager.StopPreview(samplePackInPreview);
        }

        [UsedImplicitly]
        public void OnBackButtonClicked()
        {
            if (BackButtonClickedEvent != null)
            {
                BackButtonClickedEvent();
            }
        }

        [UsedImplicitly]
        public void OnVipButtonClicked()
        {
            if (VipButtonClickedEvent != null)
            {
                VipButtonClickedEvent();
            }
        }

        private void InAppManagerOnSubscriptionLocked(string inappid)
        {
            SyncUiVisibilityWithSubscription();
        }

        private void InAppManagerOnSubscriptionUnlocked(string inappid)
        {
            SyncUiVisibilityWithSubscription();
        }

        /// <summary>
        /// Shows the premium button only to users without a subscription.
        /// </summary>
        private void SyncUiVisibilityWithSubscription()
        {
            bool subscribe = _inappManager.IsSubscribe();
            _premiumButton.gameObject.SetActive(!subscribe);
        }
    }
}
