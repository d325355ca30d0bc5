using UnityEngine;
using Xunit;

namespace Tests
{
    public class LegalLinkTests
    {
        [Fact]
        public void AClickOnALinkOfThePurchaseSlidePrivacyTextOpensItsUrl()
        {
            App.StartOnline();
            App.Run(3);
            for (int i = 0; i < 3; i++)
            {
                App.Tap("IntroCarouselScreen(Clone)/NextButton");
                App.Run(1);
            }

            // The text is laid out one unit a character: "Terms of Use" from x 30, "Privacy Policy" from 51.
            foreach (float x in new[] {5f, 32f, 55f})
            {
                Input.mousePosition = new Vector3(x, 0, 0);
                App.Tap("IntroCarouselScreen(Clone)/PrivacyPolicies/Legal");
            }

            Assert.Equal(new[] {"http://drumpad-legal.example/products/drum-pad/tos", "https://drumpad-legal.example/products/drum-pad/tos"}, Engine.OpenedUrls);
        }
    }
}
