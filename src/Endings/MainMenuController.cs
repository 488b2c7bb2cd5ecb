/*
 * Main menu actions. A new game is ignored while a scene transition is running, and it clears any
 * pending ending novel before loading the game scene. Quit exits the application.
 */
using SpaceWash.UI;
using UnityEngine;

namespace SpaceWash.Endings
{
    public sealed class MainMenuController : MonoBehaviour
    {
        [SerializeField] private string _gameScene = "SampleScene";
        public void StartNewGame()
        {
            if (SceneTransition.IsLoading) return;
            EndingPlaybackContext.Set(null);
            SceneTransition.Load(_gameScene);
        }
        public void QuitGame() { Application.Quit(); }
    }
}
