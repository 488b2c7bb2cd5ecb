/*
 * Fills a bubble prefab's background, text, optional name, avatar and continue hint from a
 * message, and shifts the text and name margins to make room for whichever of these are shown. The
 * caller sets the visibility and the direction arrow separately.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceWash.Messages
{
    public sealed class MessageView : MonoBehaviour
    {
        [SerializeField]
        private GameObject _content;

        [SerializeField]
        private Image _background;

        [SerializeField]
        private TMP_Text _text;

        [SerializeField]
        private TMP_Text _name;

        [SerializeField]
        private Image _avatar;

        [SerializeField]
        private TMP_Text _continueHint;

        [SerializeField]
        private RectTransform _directionArrow;

        private Sprite _defaultBackground;

        private bool _defaultsCached;

        public RectTransform Bounds => _background.rectTransform;

        public RectTransform Rect => (RectTransform)transform;

        public void Bind(DeafultMessage data, bool tutorial)
        {
            // The prefab's own background is captured on the first Bind, so a message without a
            // background restores it instead of keeping the previous message's sprite.
            if (!_defaultsCached)
            {
                _defaultBackground = _background.sprite;
                _defaultsCached = true;
            }

            _background.sprite = data.Background != null ? data.Background : _defaultBackground;
            _text.text = data.Text ?? "";
            // Rich text is off, so any tags in the message text are shown literally.
            _text.richText = false;

            var info = data as MessageInfo;
            // Only MessageInfo carries a name and an avatar; a blank or whitespace-only name is
            // hidden.
            var showName = info != null && !string.IsNullOrWhiteSpace(info.CharacterName);
            var showAvatar = info != null && info.Avatar != null;
            _name.gameObject.SetActive(showName);
            _name.text = showName ? info.CharacterName : "";
            _name.richText = false;
            _avatar.gameObject.SetActive(showAvatar);
            _avatar.sprite = showAvatar ? info.Avatar : null;

            _name.rectTransform.offsetMin = new Vector2(showAvatar ? 92f : 18f, -40f);
            _name.rectTransform.offsetMax = new Vector2(-18f, -12f);

            if (_continueHint != null)
            {
                _continueHint.gameObject.SetActive(tutorial);
                // The hint text is reset on every Bind, so SetContinueHint must be called after
                // Show to take effect.
                _continueHint.text = "Нажмите E, чтобы продолжить";
            }

            var textRect = _text.rectTransform;
            textRect.anchorMin = Vector2.zero;
            textRect.anchorMax = Vector2.one;
            // The left margin is 92 beside an avatar, else 18; the bottom is 38 above a visible
            // hint, else 16; the top is 42 below a name, else 16.
            textRect.offsetMin = new Vector2(showAvatar ? 92f : 18f, tutorial ? 38f : 16f);
            textRect.offsetMax = new Vector2(-18f, showName ? -42f : -16f);
        }

        public void SetContinueHint(string text)
        {
            if (_continueHint != null)
                _continueHint.text = text;
        }

        public void SetVisible(bool visible)
        {
            if (_content != null)
                _content.SetActive(visible);
        }

        public void SetDirection(Vector2 direction)
        {
            if (_directionArrow == null)
                return;

            _directionArrow.localEulerAngles = new Vector3(0f, 0f,
                Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
        }
    }
}
