using UnityEngine;

namespace Host.Scenes
{
    /// <summary>The scenes of the build, the first one first.</summary>
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene(PatchLoadingScene.Name, PatchLoadingScene.Build);
            Engine.RegisterScene(PadScene.Name, PadScene.Build);
            Engine.RegisterScene(DemoScene.Name, DemoScene.Build);
        }
    }
}
