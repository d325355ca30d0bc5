using System.IO;
using UnityEngine;

namespace SamplerScripts.IntroCarousel
{
    /// <summary>
    /// Records in the persistent data folder that the intro carousel was completed; the file's
    /// presence is the flag.
    /// </summary>
    public class IntroCarouselStorage
    {
        private static readonly string IntroCarouselCompletedDataPath = Application.persistentDataPath + "/intro-carousel-completed";

        public bool DidAlreadyCompleteIntroCarousel()
        {
            return File.Exists(IntroCarouselCompletedDataPath);
        }

        public void OnIntroCarouselCompleted()
        {
            File.WriteAllText(IntroCarouselCompletedDataPath, string.Empty);
        }
    }
}
