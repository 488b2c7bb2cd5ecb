// The host's part: the endings shared by the game and the menu, the MainMenu and EndingA scenes, and the Resources prefabs UI/SceneTransition and UI/SettingsPanel.
using SpaceWash.Endings;
using SpaceWash.Settings;
using SpaceWash.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Filled on the first read of Endings and reused after that, so every caller gets the same
        /// asset instances. The fallback stays last, because BuildEndingA takes the last entry's
        /// novel as its default.
        /// </summary>
        private static EndingDefinition[] _endings;

        /// <summary>The ending assets, created once so the game's CampaignEndings and the menu's album hold the same ones.</summary>
        public static EndingDefinition[] Endings => _endings ??= new[]
        {
            Ending("legend", "Легенда станции", 2, false, 6, 35f,
                ("Диспетчер", "Четыре смены, и о нашей мойке говорят в каждом порту системы."),
                ("Адмирал", "Флот подписал с вами постоянный контракт. Мои корабли моются только здесь."),
                ("", "Над мойкой зажглась новая вывеска. Очередь кораблей тянется до самого пояса астероидов.")),
            Ending("own-business", "Своё дело", 1, false, 3, 15f,
                ("Диспетчер", "Смены позади. Клиенты возвращаются, а долги за оборудование почти выплачены."),
                ("", "Небольшая мойка на орбите стала вашей. Впереди много работы, но теперь она своя.")),
            Ending("long-shift", "Долгая смена", 0, true, 0, 0f,
                ("Диспетчер", "Непростые выдались смены. Клиентов мало, а репутацию ещё предстоит заработать."),
                ("", "Вы сматываете шланг и смотрите на звёзды. Завтра будет новая смена."),
                ("Диспетчер", "Отдохните. Корабли никуда не денутся.")),
        };

        /// <summary>
        /// Builds an ending and its novel as fresh runtime ScriptableObjects. Each call makes new
        /// instances, which is why Endings keeps its first result. accepted and reputation are
        /// stored as given, and the fallback passes 0 for both.
        /// </summary>
        private static EndingDefinition Ending(string id, string title, int priority, bool fallback, int accepted, float reputation,
            params (string speaker, string text)[] frames)
        {
            var novel = ScriptableObject.CreateInstance<NovelDefinition>();
            // For id "legend" the novel is named "legend-novel", and every frame looks up the
            // sprite "legend-background".
            novel.name = id + "-novel";
            // One frame per tuple, in the given order. With no tuples the novel gets an empty
            // frame array.
            novel.Frames = System.Array.ConvertAll(frames, f => new NovelFrame { Speaker = f.speaker, Text = f.text, Background = Art.Sprite(id + "-background") });
            var ending = ScriptableObject.CreateInstance<EndingDefinition>();
            ending.name = id;
            ending.Id = id;
            ending.Title = title;
            ending.Priority = priority;
            ending.IsFallback = fallback;
            ending.AcceptedClientsExclusive = accepted;
            ending.ReputationExclusive = reputation;
            ending.Novel = novel;
            return ending;
        }

        private static void BuildMainMenu()
        {
            var controller = new GameObject("MainMenuController").AddComponent<MainMenuController>();
            Transform canvas = Ui.Canvas("MainMenuCanvas").transform;
            // Created first, so every later sibling draws over it. It takes no raycasts.
            Stretch(Ui.Image("MenuBackground", canvas)).raycastTarget = false;
            Ui.Text("TitleText", canvas, "КОСМИЧЕСКАЯ МОЙКА", new Vector2(0f, 250f));
            Ui.Button("StartButton", canvas, "Начать игру", new Vector2(0f, 40f), controller.StartNewGame);
            // No handler yet: panel.Open is added at the end, once the album panel exists.
            Button albumButton = Ui.Button("AlbumButton", canvas, "Концовки", new Vector2(0f, -30f));
            Ui.Button("QuitButton", canvas, "Выход", new Vector2(0f, -100f), controller.QuitGame);
            // The settings launcher (top right) comes from the SettingsPanel prefab.

            // The album sits last on the canvas, so its window covers the menu; the panel is the window's parent.
            GameObject album = Ui.Panel("EndingAlbum", canvas, false);
            GameObject window = Ui.Panel("EndingAlbumWindow", album.transform);
            window.GetComponent<Image>().color = new Color(0.02f, 0.03f, 0.08f, 0.95f);
            Ui.Text("AlbumTitle", window.transform, "КОНЦОВКИ", new Vector2(0f, 310f));
            // Starts empty and is handed to the album panel below.
            TextMeshProUGUI count = Ui.Text("UnlockedCountText", window.transform, "", new Vector2(0f, 260f));
            Transform cards = Ui.Object("AlbumCards", window.transform, new Vector2(0f, 20f), new Vector2(1200f, 420f)).transform;
            // CardRow places every active child of AlbumCards each frame, including the template
            // while it is active.
            cards.gameObject.AddComponent<CardRow>();

            // The one card built here is passed to the panel as its cardTemplate.
            GameObject card = Ui.Object("EndingAlbumCard", cards, default, new Vector2(320f, 420f));
            card.AddComponent<Image>().color = new Color(0.12f, 0.14f, 0.2f);
            Image preview = Ui.Image("Preview", card.transform, new Vector2(0f, 70f), new Vector2(280f, 160f));
            preview.raycastTarget = false;
            // Same centre as the preview, so the lock sits over the picture.
            TextMeshProUGUI lockText = Ui.Text("LockText", card.transform, "🔒", new Vector2(0f, 70f));
            lockText.rectTransform.sizeDelta = new Vector2(280f, 40f);
            // Every card line shares the preview's 280-unit width.
            TextMeshProUGUI Line(string name, float y)
            {
                TextMeshProUGUI text = Ui.Text(name, card.transform, "", new Vector2(0f, y));
                text.rectTransform.sizeDelta = new Vector2(280f, 40f);
                return text;
            }
            Button watch = Ui.Button("CardWatchButton", card.transform, "Смотреть", new Vector2(0f, -170f));
            // Added before the Set call, which reads it back with GetComponent for cardGroup.
            card.AddComponent<CanvasGroup>();
            // Each pair is keyed by the name of the field it fills on the component.
            card.AddComponent<EndingAlbumCard>().Set(
                ("numberText", Line("CardNumber", 180f)),
                ("titleText", Line("CardTitle", -40f)),
                ("statusText", Line("CardStatus", -90f)),
                ("lockText", lockText),
                ("preview", preview),
                ("watchButton", watch),
                ("buttonText", watch.GetComponentInChildren<TMP_Text>()),
                ("cardGroup", card.GetComponent<CanvasGroup>()));

            // Set returns the component, so panel can be the target of the close and album buttons
            // below.
            var panel = album.AddComponent<EndingAlbumPanel>().Set(
                ("window", window),
                ("cardsParent", cards),
                ("cardTemplate", card.GetComponent<EndingAlbumCard>()),
                ("unlockedCountText", count),
                ("endings", Endings));
            // Added only after the panel exists, since its handler is panel.Close.
            Ui.Button("AlbumCloseButton", window.transform, "Закрыть", new Vector2(0f, -290f), panel.Close);
            albumButton.onClick.AddListener(panel.Open);
        }

        private static void BuildEndingA()
        {
            Transform canvas = Ui.Canvas("NovelCanvas").transform;
            Image background = Stretch(Ui.Image("NovelBackground", canvas));
            background.raycastTarget = false;
            GameObject box = Ui.Object("TextBox", canvas, default, new Vector2(1200f, 260f));
            Corner((RectTransform)box.transform, new Vector2(0.5f, 0f), new Vector2(0f, 150f));
            box.AddComponent<Image>().color = new Color(0f, 0f, 0f, 0.7f);
            TextMeshProUGUI speaker = Ui.Text("Speaker", box.transform, "", new Vector2(-380f, 95f));
            TextMeshProUGUI text = Ui.Text("NovelText", box.transform, "", new Vector2(0f, 0f));
            text.rectTransform.sizeDelta = new Vector2(1100f, 140f);
            TextMeshProUGUI hint = Ui.Text("Hint", box.transform, "", new Vector2(380f, -100f));
            // The default novel is the last entry of Endings, which is the fallback ending.
            new GameObject("NovelPlayer").AddComponent<NovelPlayer>().Set(
                ("_defaultNovel", Endings[Endings.Length - 1].Novel),
                ("_background", background),
                ("_speaker", speaker),
                ("_text", text),
                ("_hint", hint));
        }

        private static GameObject BuildSceneTransitionPrefab()
        {
            // Sorting order 1000 puts this overlay above the settings prefab's 100, so a
            // transition covers an open settings window.
            Canvas canvas = PrefabCanvas("SceneTransition", 1000);
            GameObject overlay = Ui.Panel("TransitionOverlay", canvas.transform);
            overlay.GetComponent<Image>().color = Color.black;
            // Starts inactive, leaving only the black overlay active in the prefab.
            GameObject content = Ui.Panel("TransitionContent", overlay.transform, false);
            TextMeshProUGUI loading = Ui.Text("LoadingText", content.transform, "ЗАГРУЗКА", new Vector2(0f, 60f));
            Ui.Image("ProgressBack", content.transform, new Vector2(0f, 0f), new Vector2(600f, 20f)).color = new Color(0.2f, 0.2f, 0.2f);
            Image fill = Ui.Image("ProgressFill", content.transform, new Vector2(0f, 0f), new Vector2(600f, 20f));
            fill.color = new Color(0.26f, 0.65f, 1f);
            // Starts empty, matching the "0%" text below.
            fill.fillAmount = 0f;
            TextMeshProUGUI percent = Ui.Text("PercentText", content.transform, "0%", new Vector2(0f, -40f));
            Image spinner = Ui.Image("Spinner", content.transform, default, new Vector2(64f, 64f));
            // Pinned to the bottom-right corner, 80 units in from each edge.
            Corner(spinner.rectTransform, new Vector2(1f, 0f), new Vector2(-80f, 80f));
            canvas.gameObject.AddComponent<SceneTransition>().Set(
                ("overlay", overlay.AddComponent<CanvasGroup>()),
                ("content", content.AddComponent<CanvasGroup>()),
                ("progressFill", fill),
                ("percentText", percent),
                ("loadingText", loading),
                ("spinner", spinner.rectTransform));
            return canvas.gameObject;
        }

        private static GameObject BuildSettingsPanelPrefab()
        {
            Canvas canvas = PrefabCanvas("SettingsPanel", 100);
            var panel = canvas.gameObject.AddComponent<SettingsPanel>();
            // The launchers come before the window, so the open window covers them.
            Button gameLauncher = Ui.Button("GameSettingsButton", canvas.transform, "Настройки", default, panel.Open);
            // Both launchers open the same panel. This one sits at the bottom right (130 left, 50
            // up) and the menu one at the top right (130 left, 50 down). The panel receives both
            // objects.
            Corner((RectTransform)gameLauncher.transform, new Vector2(1f, 0f), new Vector2(-130f, 50f));
            Button menuLauncher = Ui.Button("MenuSettingsButton", canvas.transform, "Настройки", default, panel.Open);
            Corner((RectTransform)menuLauncher.transform, Vector2.one, new Vector2(-130f, -50f));
            GameObject window = Ui.Panel("SettingsWindow", canvas.transform);
            window.GetComponent<Image>().color = new Color(0.02f, 0.03f, 0.08f, 0.95f);
            Transform w = window.transform;
            Ui.Text("SettingsTitle", w, "НАСТРОЙКИ", new Vector2(0f, 320f));

            (Slider, TextMeshProUGUI) Volume(string name, string label, float y, float min, float max)
            {
                Ui.Text(name + "Label", w, label, new Vector2(-400f, y));
                return (Ui.Slider(name + "Slider", w, new Vector2(0f, y), min, max), Ui.Text(name + "Value", w, "", new Vector2(380f, y)));
            }
            // The Image becomes targetGraphic so the Selectable has a graphic to tint between
            // states.
            T Control<T>(string name, string label, float y) where T : Selectable
            {
                Ui.Text(name + "Label", w, label, new Vector2(-400f, y));
                GameObject go = Ui.Object(name, w, new Vector2(0f, y), new Vector2(300f, 40f));
                var control = go.AddComponent<T>();
                control.targetGraphic = go.AddComponent<Image>();
                return control;
            }
            (Slider master, TextMeshProUGUI masterValue) = Volume("Master", "Общая громкость", 250f, 0f, 1f);
            (Slider effects, TextMeshProUGUI effectsValue) = Volume("Effects", "Эффекты", 185f, 0f, 1f);
            (Slider music, TextMeshProUGUI musicValue) = Volume("Music", "Музыка", 120f, 0f, 1f);
            (Slider sensitivity, TextMeshProUGUI sensitivityValue) = Volume("Sensitivity", "Чувствительность мыши", 55f, 0.1f, 3f);
            // Rows step 65 units down: sliders at 250, 185, 120 and 55, then dropdowns and toggles
            // at -10, -75, -140 and -205. Sensitivity reuses the Volume row with a 0.1 to 3 range.
            panel.Set(
                ("window", window),
                ("gameLauncher", gameLauncher.gameObject),
                ("menuLauncher", menuLauncher.gameObject),
                ("masterSlider", master), ("masterValue", masterValue),
                ("effectsSlider", effects), ("effectsValue", effectsValue),
                ("musicSlider", music), ("musicValue", musicValue),
                ("sensitivitySlider", sensitivity), ("sensitivityValue", sensitivityValue),
                ("resolutionDropdown", Control<TMP_Dropdown>("ResolutionDropdown", "Разрешение", -10f)),
                ("qualityDropdown", Control<TMP_Dropdown>("QualityDropdown", "Качество графики", -75f)),
                ("fullscreenToggle", Control<Toggle>("FullscreenToggle", "Полный экран", -140f)),
                ("vsyncToggle", Control<Toggle>("VsyncToggle", "Вертикальная синхронизация", -205f)),
                ("returnToMenuButton", Ui.Button("ReturnToMenuButton", w, "В главное меню", new Vector2(250f, -300f), panel.ReturnToMenu).gameObject));
            // Bottom row at y -300: Apply at x -250, Close at 0 and ReturnToMenu at 250.
            Ui.Button("ApplyButton", w, "Применить", new Vector2(-250f, -300f), panel.Apply);
            Ui.Button("SettingsCloseButton", w, "Закрыть", new Vector2(0f, -300f), panel.Close);
            return canvas.gameObject;
        }

        /// <summary>A screen-space canvas outside every scene, the root of a Resources prefab.</summary>
        private static Canvas PrefabCanvas(string name, int sortingOrder)
        {
            GameObject go = Engine.CreatePrefab(name);
            go.AddComponent<RectTransform>();
            var canvas = go.AddComponent<Canvas>();
            // Overlay canvases draw over the scene, and among them sortingOrder decides which one
            // covers which.
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = sortingOrder;
            go.AddComponent<GraphicRaycaster>();
            return canvas;
        }

        /// <summary>Anchors a rect to a corner of its parent, as a designer pins a button there so it stays put at any resolution.</summary>
        private static void Corner(RectTransform rect, Vector2 corner, Vector2 position)
        {
            // With both anchors on one corner, position is an offset from that corner. Corner (1,
            // 0) with (-130, 50) puts the centre 130 units left of and 50 up from the bottom-right
            // at any resolution.
            rect.anchorMin = rect.anchorMax = corner;
            rect.anchoredPosition = position;
        }

        /// <summary>
        /// Anchors span the whole parent and a zero sizeDelta adds nothing, so the image fills its
        /// parent exactly at any size.
        /// </summary>
        private static Image Stretch(Image image)
        {
            image.rectTransform.anchorMin = Vector2.zero;
            image.rectTransform.anchorMax = Vector2.one;
            image.rectTransform.sizeDelta = Vector2.zero;
            image.rectTransform.anchoredPosition = Vector2.zero;
            return image;
        }

        /// <summary>Lays the album's active cards out in a centred row, as a HorizontalLayoutGroup does in the Unity project (the stand-in has none).</summary>
        private sealed class CardRow : MonoBehaviour
        {
            /// <summary>
            /// LateUpdate runs after every Update, so cards shown or hidden during a frame are
            /// placed in that same frame.
            /// </summary>
            private void LateUpdate()
            {
                var shown = new System.Collections.Generic.List<RectTransform>();
                for (int i = 0; i < transform.childCount; i++)
                    if (transform.GetChild(i).gameObject.activeSelf) shown.Add((RectTransform)transform.GetChild(i));
                for (int i = 0; i < shown.Count; i++)
                    shown[i].anchoredPosition = new Vector2((i - (shown.Count - 1) / 2f) * 360f, 0f);
            }
        }
    }
}
