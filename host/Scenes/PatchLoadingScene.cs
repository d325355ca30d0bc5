using BRAROTIA.GameEvent;
using BRAROTIA.GameEvent.Settings;
using SamplerScripts.AdditionalContent;
using SamplerScripts.ApplicationPackage;
using SamplerScripts.Async;
using SamplerScripts.Patch;
using SamplerScripts.PatchLoadingScene;
using SamplerScripts.Store;
using UnityEngine;
using UnityEngine.UI;
using static Host.Scenes.Kit;

namespace Host.Scenes
{
    /// <summary>
    /// The first scene: the app-wide services (game events, application graph) and the loading
    /// screen that synchronizes the downloadable content before it opens the pad scene.
    /// </summary>
    public static class PatchLoadingScene
    {
        public const string Name = "PatchLoadingScene";

        public static void Build()
        {
            // The sender's Awake runs first: the application graph's Init asks for its instance.
            var sender = Add<GameEventSender>("GameEventSender");
            sender.InternalGameEventSettings = Asset<GameEventSettings>("Settings/GameEventSettings.asset");

            // The executor and the iOS event sender start inactive; the graph activates them in Init.
            GameObject application = New("ApplicationGraph");
            var executor = Add<AsyncJobExecutorBehaviour>("AsyncJobExecutor", application.transform, false);
            var inAppEventSender = Add<InAppEventSenderIOS>("InAppEventSenderIOS", application.transform, false);
            application.AddComponent<ApplicationGraph>()
                .Set("_internalAsyncJobExecutorBehaviour", executor)
                .Set("_inAppEventSenderIos", inAppEventSender);

            GameObject graph = New("PatchLoadingSceneGraph");
            var synchronizer = Add<AdditionalContentSynchronizerImpl>("AdditionalContentSynchronizer", graph.transform, false);
            graph.AddComponent<PatchLoadingSceneGraph>().Set("_additionalContentSynchronizer", synchronizer);

            Canvas canvas = Canvas("PatchLoadingScreen", 0);
            Background(canvas.transform);
            Text status = Text(canvas.transform, "Status");
            canvas.gameObject.AddComponent<PatchLoadingScreen>().Set("_statusText", status);
        }
    }
}
