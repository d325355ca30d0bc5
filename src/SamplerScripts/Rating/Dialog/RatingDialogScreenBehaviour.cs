using System.Collections.Generic;
using JetBrains.Annotations;
using BRAROTIA.GameEvent;
using Rating;
using SamplerScripts.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SamplerScripts.Rating.Dialog
{
    public class RatingDialogScreenBehaviour : ScreenBehaviour, RatingDialogScreen, RatingDialogView
    {
        private RatingDialogPresenter _presenter;

        [SerializeField]
        private ParticleSystem _sparkleParticle;

        [SerializeField]
        private Text _title;

        [SerializeField]
        private Text _rateButton;

        [SerializeField]
        private Text _dismissButton;

        private static readonly Dictionary<SystemLanguage, string> titleDictionary = new Dictionary<SystemLanguage, string>
        {
            { SystemLanguage.French, "Vous aimez {0}?" },
            { SystemLanguage.English, "Enjoying {0}?" },
            { SystemLanguage.Spanish, "¿Disfrutando de {0} ?" },
            { SystemLanguage.Indonesian, "Suka {0}?" },
            { SystemLanguage.Portuguese, "Gosta do {0}?" },
        };

        private static readonly Dictionary<SystemLanguage, string> rateButtonDictionary = new Dictionary<SystemLanguage, string>
        {
            { SystemLanguage.French, "Notez l'app!" },
            { SystemLanguage.English, "Rate us!" },
            { SystemLanguage.Spanish, "¡Valórenos!" },
            { SystemLanguage.Indonesian, "Nilai kami!" },
            { SystemLanguage.Portuguese, "Avalie-nos!" },
        };

        private static readonly Dictionary<SystemLanguage, string> dismissButtonDictionary = new Dictionary<SystemLanguage, string>
        {
            { SystemLanguage.French, "Pas maintenant, merci" },
            { SystemLanguage.English, "Not now, thanks" },
            { SystemLanguage.Spanish, "Ahora no, gracias" },
            { SystemLanguage.Indonesian, "Tidak sekarang" },
            { SystemLanguage.Portuguese, "Agora não, obrigado" },
        };

        private void Awake()
        {
            base.Awake();

            InitForLanguage();

            _presenter = new RatingDialogPresenter(StatisticsImpl.Instance, this, CreateRatingRequest(), GameEventSender.Instance());
        }

        public new void Show(TransitionOrientation orientation = TransitionOrientation.Bottom)
        {
            base.Show(orientation);
        }

        protected override void OnScreenShown()
        {
            base.OnScreenShown();

            _presenter.OnScreenShown();
        }

        protected override void OnScreenHidden()
        {
            base.OnScreenHidden();

            _presenter.OnScreenHidden();
        }

        public void HideView()
        {
            Hide(TransitionOrientation.Bottom);
        }

        public void StartSparkleParticle()
        {
            _sparkleParticle.Play();
        }

        public void StopSparkleParticle()
        {
            _sparkleParticle.Stop();
        }

        [UsedImplicitly]
        public void OnRateClicked()
        {
            _presenter.OnRateClicked();
        }

        [UsedImplicitly]
        public void OnDismissClicked()
        {
            _presenter.OnDismissClicked();
        }

        private void InitForLanguage()
        {
            SystemLanguage systemLanguage = Application.systemLanguage;
            if (systemLanguage != SystemLanguage.English
                && systemLanguage != SystemLanguage.French
                && systemLanguage != SystemLanguage.Spanish
                && systemLanguage != SystemLanguage.Indonesian
                && systemLanguage != SystemLanguage.Portuguese)
            {
                systemLanguage = SystemLanguage.English;
            }

            _title.text = string.Format(titleDictionary[systemLanguage], Application.productName);
            _rateButton.text = rateButtonDictionary[systemLanguage];
            _dismissButton.text = dismissButtonDictionary[systemLanguage];
        }

        private RatingRequest CreateRatingRequest()
        {
#if UNITY_IOS
            return new RatingRequestiOs();
#elif UNITY_EDITOR
            return new RatingRequestEditor();
#elif UNITY_ANDROID
            return new RatingRequestAndroid();
#else
            Debug.LogError("Platform not supported");
            return null;
#endif
        }
    }
}
