/*
 * Drives the demo host through its game-event and list-view panels. StartDemo puts the app in
 * front of the sampler server's address and resets the engine. It then registers the scenes, loads
 * the demo scene and runs half a second so the buttons exist before any tap. The game-event fact
 * flattens the batches the server received into one event list. It then checks that leaving the
 * panel keeps the sender instance and that one more send arrives as exactly one new batch. The
 * list-view fact reads the built content children directly.
 */
using System.Linq;
using BRAROTIA.GameEvent;
using BRAROTIA.Labs.UI.ListView.Demo;
using Host.Scenes;
using Microsoft.AspNetCore.Builder;
using SamplerStubs.Server;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DemoTests
    {
        /// <summary>The host started with --demo: the demo scene first, online.</summary>
        private static WebApplication StartDemo()
        {
            WebApplication server = App.Server;
            App.Start(SamplerServer.Address(server));
            Engine.Reset(true);
            Scenes.Register();
            Engine.LoadScene(DemoScene.Name);
            App.Run(0.5f);
            return server;
        }

        [Fact]
        public void TheGameEventDemoSendsItsTestEventAndReportAndGoesBackToTheMainDemoScene()
        {
            WebApplication server = StartDemo();
            App.Tap("DemoMainScreen/GameEventDemo/SendEventButton");
            App.Tap("DemoMainScreen/GameEventDemo/SendGameReportButton");
            App.Run(2);
            var events = SamplerServer.EventBatches(server).SelectMany(b => b.Events).ToList();
            Assert.Contains(events, e => e.Type == "inapp_purchased" && e.Value == "test_in_app_purchased");
            Assert.Contains(events, e => e.Type == "game_report" && e.Value.Contains("\"duration\":15.0") && e.Value.Contains("\"is_tuto\":false") && e.Value.Contains("\"demoValue\":\"demo value\""));

            GameEventSender sender = GameEventSender.Instance();
            App.Tap("DemoMainScreen/GameEventDemo/BackButton");
            App.Run(0.5f);
            Assert.Equal(DemoScene.Name, Engine.ActiveScene);
            // Same instance after the back tap: the scene change kept the sender, so the later
            // send goes through the one already configured.
            Assert.Same(sender, GameEventSender.Instance());
            // Clearing first lets Assert.Single count only the batch caused by the tap after
            // returning, not the earlier ones.
            SamplerServer.ClearEventBatches(server);
            App.Tap("DemoMainScreen/GameEventDemo/SendEventButton");
            App.Run(2);
            Assert.Single(SamplerServer.EventBatches(server));
            // Engine.Errors is checked last so an error logged anywhere in the flow, including
            // during navigation, fails the test.
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void TheListViewDemoListsItsColorsWithTheFooterLast()
        {
            StartDemo();
            Transform content = App.Find("DemoMainScreen/ListViewDemo/List/Content").transform;
            Assert.Equal(4, content.childCount);
            // Index 2 is the third row; the footer comes after the three color rows at index 3.
            Assert.Equal(Color.blue, content.GetChild(2).GetComponent<ColorItemView>().InternalImage.color);
            Assert.Equal("Footer", content.GetChild(3).GetComponent<ColorFooterView>().InternalText.text);
            // Worked size: three color rows of 200 units plus one 100-unit footer give a content
            // height of 700.
            Assert.Equal(3 * 200 + 100, ((RectTransform) content).sizeDelta.y);
        }
    }
}
