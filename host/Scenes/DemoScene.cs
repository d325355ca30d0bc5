using System.Collections.Generic;
using BRAROTIA.Core.Demo;
using BRAROTIA.GameEvent;
using BRAROTIA.GameEvent.Demo;
using BRAROTIA.GameEvent.Settings;
using BRAROTIA.Labs.UI.ListView;
using BRAROTIA.Labs.UI.ListView.Demo;
using UnityEngine;
using UnityEngine.UI;
using static Host.Scenes.Kit;

namespace Host.Scenes
{
    /// <summary>
    /// The main demo scene of the libraries (the host opens it with --demo): the game event demo
    /// screen, whose back button loads this scene again, and the list view demo. It holds its own
    /// game event sender, as the app's first scene is not loaded; a reload keeps the first one.
    /// </summary>
    public static class DemoScene
    {
        public const string Name = Router.MainDemoSceneName;

        public static void Build()
        {
            var sender = Add<GameEventSender>("GameEventSender");
            sender.InternalGameEventSettings = Asset<GameEventSettings>("Settings/GameEventSettings.asset");

            Canvas canvas = Canvas("DemoMainScreen", 0);
            var events = Add<GameEventDemoScreen>("GameEventDemo", canvas.transform);
            Button(events.transform, "BackButton", events, nameof(GameEventDemoScreen.OnBackButtonClicked), "BACK");
            Button(events.transform, "SendEventButton", events, nameof(GameEventDemoScreen.OnSendInAppPurchasedEventButtonClicked), "SEND TEST EVENT");
            Button(events.transform, "SendGameReportButton", events, nameof(GameEventDemoScreen.OnSendGameReportEventButtonClicked), "SEND GAME REPORT");

            var lists = Add<ListViewDemoMainBehaviour>("ListViewDemo", canvas.transform);
            lists.InternalStaticListView = Add<StaticListView>("List", lists.transform);
            lists.InternalStaticListView.InternalScrollRect = lists.InternalStaticListView.gameObject.AddComponent<ScrollRect>();
            lists.InternalStaticListView.InternalVerticalLayoutGroup = Add<VerticalLayoutGroup>("Content", lists.InternalStaticListView.transform);
            lists.InternalColors = new List<Color> {Color.red, new Color(0, 1, 0), Color.blue};
            lists.InternalBinder = Add<ColorItemBinder>("ItemBinder", lists.transform);
            lists.InternalBinder.InternalPrefab = Engine.BuildAsset(() =>
            {
                var item = Add<ColorItemView>("ColorItem");
                ((RectTransform) item.transform).sizeDelta = new Vector2(1000, 200);
                item.InternalImage = Image(item.transform, "Color");
                return item;
            });
            lists.InternalColorFooterBinder = Add<ColorFooterBinder>("FooterBinder", lists.transform);
            lists.InternalColorFooterBinder.ColorFooterView = Engine.BuildAsset(() =>
            {
                var footer = Add<ColorFooterView>("ColorFooter");
                ((RectTransform) footer.transform).sizeDelta = new Vector2(1000, 100);
                footer.InternalText = Text(footer.transform, "Text");
                return footer;
            });
        }
    }
}
