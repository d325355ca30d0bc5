/*
 * Demo screen whose button handlers drive the event pipeline. One handler sends a single in-app
 * purchase event directly through the sender singleton. Another rebuilds a demo game report
 * through a builder bound to that same sender and sends it. A third navigates back.
 */
using JetBrains.Annotations;
using BRAROTIA.Core.Demo;
using UnityEngine;

namespace BRAROTIA.GameEvent.Demo
{
    public class GameEventDemoScreen : MonoBehaviour 
    {
        private GameReportBuilderDemo
            _gameReportBuilder; // Data structure specifically created by client to fulfill their needs

        private void Start()
        {
            // Instance() throws unless a sender has already registered itself in its Awake, so a
            // sender must be present in this scene or kept from an earlier one.
            _gameReportBuilder = new GameReportBuilderDemo(GameEventSender.Instance());
        }
        
        [UsedImplicitly]
        public void OnBackButtonClicked()
        {
            Router.GoToMainDemoScreen();
        }

        [UsedImplicitly]
        public void OnSendInAppPurchasedEventButtonClicked()
        {
            GameEventSender.Instance().SendEvent(EventType.InappPurchased, "test_in_app_purchased");
        }

        [UsedImplicitly]
        public void OnSendGameReportEventButtonClicked()
        {
            // The builder keeps its report between clicks, so it is reset first; without this the
            // duration would grow by 15 on every click.
            _gameReportBuilder.Reset();
            
            _gameReportBuilder.SetIsTutorial(false);
            // Duration accumulates: 0 after Reset, then 5, then 15.
            _gameReportBuilder.IncrementDuration(5);
            _gameReportBuilder.IncrementDuration(10);
            _gameReportBuilder.SetDemoValue("demo value");
            
            _gameReportBuilder.SendReport();
        }
    }
}
