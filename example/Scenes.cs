// The host's part: registers the build's scenes and the Resources prefabs, composed in code as the Unity project holds them.
using UnityEngine;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("MainMenu", BuildMainMenu);
            Engine.RegisterScene("SampleScene", BuildSampleScene);
            Engine.RegisterScene("EndingA", BuildEndingA);
            Engine.RegisterResource("UI/SceneTransition", BuildSceneTransitionPrefab());
            Engine.RegisterResource("UI/SettingsPanel", BuildSettingsPanelPrefab());
        }
    }
}
