/*
 * Fills one album card from an ending definition. A locked ending gets placeholder text, a dimmed
 * card and no preview. An unlocked ending shows its title, and if the album can play it, the card
 * gets a working watch button that hands the ending back to the album.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceWash.Endings
{
    public sealed class EndingAlbumCard : MonoBehaviour
    {
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text statusText;
        [SerializeField] private TMP_Text numberText;
        [SerializeField] private TMP_Text buttonText;
        [SerializeField] private TMP_Text lockText;
        [SerializeField] private Image preview;
        [SerializeField] private Button watchButton;
        [SerializeField] private CanvasGroup cardGroup;

        public bool IsAvailable => watchButton != null && watchButton.interactable;

        public void Bind(EndingDefinition ending, int number, EndingAlbumPanel album)
        {
            bool unlocked = EndingProgress.IsUnlocked(ending.Id);
            // An unlocked ending stays unplayable if the album's CanPlay rejects it, and then the
            // button stays disabled.
            bool available = unlocked && album.CanPlay(ending);
            titleText.text = unlocked ? ending.Title : "Не открыто";
            statusText.text = !unlocked
                ? "Пройдите игру, чтобы открыть"
                : available ? "Концовка открыта" : "Заставка пока недоступна";
            // Pads to two digits, so 3 shows as 03.
            numberText.text = number.ToString("00");
            buttonText.text = !unlocked ? "Закрыто" : available ? "Смотреть" : "Недоступно";
            lockText.gameObject.SetActive(!unlocked);
            cardGroup.alpha = unlocked ? 1f : 0.45f;

            Sprite artwork = null;
            // The preview uses the background of the first frame that has one; with none found, it
            // falls back to a near-black fill.
            if (unlocked && ending.Novel != null && ending.Novel.Frames != null)
            {
                foreach (NovelFrame frame in ending.Novel.Frames)
                {
                    if (frame != null && frame.Background != null)
                    {
                        artwork = frame.Background;
                        break;
                    }
                }
            }
            preview.sprite = artwork;
            preview.color = artwork != null
                ? Color.white : new Color(0.035f, 0.035f, 0.035f);
            // Cleared first because Bind may run again on the same card, and each call would
            // otherwise stack another Play listener.
            watchButton.onClick.RemoveAllListeners();
            watchButton.interactable = available;
            if (available)
            {
                watchButton.onClick.AddListener(() => album.Play(ending));
            }
        }
    }
}
