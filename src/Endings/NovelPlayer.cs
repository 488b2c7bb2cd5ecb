/*
 * Plays a novel frame by frame with a typewriter reveal. Start takes the novel from
 * EndingPlaybackContext or falls back to the default. Update reveals characters over unscaled time
 * and passes mouse, Space or Enter presses to Advance. The first press finishes the typing, the
 * next shows the following frame, and a press after the last frame returns to the menu. Input
 * waits while a scene transition is loading, and _leaving blocks a second exit.
 */
using UnityEngine; using UnityEngine.UI; using TMPro; using UnityEngine.InputSystem;
using SpaceWash.UI;

namespace SpaceWash.Endings
{
    public sealed class NovelPlayer : MonoBehaviour
    {
        [SerializeField] private NovelDefinition _defaultNovel;
        [SerializeField] private string _menuScene = "MainMenu";
        [SerializeField] private Image _background; [SerializeField] private TMP_Text _speaker; [SerializeField] private TMP_Text _text; [SerializeField] private TMP_Text _hint;
        private NovelDefinition _novel; private float _visible; private int _characters; private int _shownAtFrame; private bool _leaving;
        public int CurrentFrameIndex { get; private set; }
        /// <summary>
        /// Typing is in progress while fewer characters are visible than the frame's full count.
        /// </summary>
        public bool IsTyping => _text.maxVisibleCharacters < _characters;

        private System.Collections.IEnumerator Start()
        {
            Cursor.lockState = CursorLockMode.None; Cursor.visible = true;
            _novel = EndingPlaybackContext.Take(); if (_novel == null) _novel = _defaultNovel;
            // With nothing to show the scene goes back to the menu once the loading screen that
            // brought it here is done (a load is refused while one runs).
            if (_novel == null || _novel.Frames == null || _novel.Frames.Length == 0) { while (SceneTransition.IsLoading) yield return null; ReturnToMenu(); yield break; }
            ShowFrame();
        }
        private void Update()
        {
            if (SceneTransition.IsLoading) return;
            if (_leaving || _novel == null) return;
            // For example, at 75 characters per second a 0.1 s step adds 7.5, so 7 characters
            // show. Unscaled time keeps the reveal running even when timeScale is 0.
            if (IsTyping) { _visible += Time.unscaledDeltaTime * Mathf.Max(1f, _novel.CharactersPerSecond); _text.maxVisibleCharacters = Mathf.Min(_characters, Mathf.FloorToInt(_visible)); }
            _hint.text = IsTyping ? "Нажмите, чтобы показать весь текст" : "Нажмите, чтобы продолжить";
            // Presses are ignored on the frame where a new frame was shown, so one press cannot
            // both show a frame and act on it.
            if (Time.frameCount <= _shownAtFrame) return;
            if ((Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame) || (Keyboard.current != null && (Keyboard.current.spaceKey.wasPressedThisFrame || Keyboard.current.enterKey.wasPressedThisFrame))) Advance();
        }
        public void Advance()
        {
            if (_leaving || _novel == null) return;
            if (IsTyping) { _text.maxVisibleCharacters = _characters; _visible = _characters; return; }
            CurrentFrameIndex++;
            // Moving past the last frame ends playback by returning to the menu.
            if (CurrentFrameIndex >= _novel.Frames.Length) { ReturnToMenu(); return; }
            ShowFrame();
        }
        private void ShowFrame()
        {
            var frame = _novel.Frames[CurrentFrameIndex]; if (frame.Background != null) _background.sprite = frame.Background;
            _speaker.text = frame.Speaker ?? ""; _speaker.gameObject.SetActive(!string.IsNullOrWhiteSpace(frame.Speaker));
            // Rich text is off so markup counts as plain characters. The text is first fully shown
            // and the mesh rebuilt so characterCount gives the full length, then everything is
            // hidden so the reveal starts from zero.
            _text.richText = false; _text.text = frame.Text ?? ""; _text.maxVisibleCharacters = int.MaxValue; _text.ForceMeshUpdate(); _characters = _text.textInfo.characterCount;
            _visible = 0f; _text.maxVisibleCharacters = 0; _shownAtFrame = Time.frameCount;
        }
        public void ReturnToMenu()
        {
            if (_leaving) return;
            // If the menu scene is not in the build, this logs an error and leaves _leaving false,
            // so a later call can try again.
            if (!Application.CanStreamedLevelBeLoaded(_menuScene)) { Debug.LogError("Menu scene not enabled: " + _menuScene, this); return; }
            _leaving = true; SceneTransition.Load(_menuScene);
        }
    }
}
