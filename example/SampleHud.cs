// The host's part: SampleScene's screen canvas: the jet's HUD, the counters, the shift banner, report and ending choice.
using SpaceWash.Endings;
using SpaceWash.UI;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Runs after BuildSamplePlayer, whose _jet, _input, _player and _manager it reads. It runs
        /// before BuildSampleShips, which fills the _days references left open here.
        /// </summary>
        private static void BuildSampleHud()
        {
            // The input module lets UI buttons take pointer input from the Input System, and
            // AssignDefaultActions gives it actions without an asset.
            var events = new GameObject("EventSystem", typeof(EventSystem));
            events.AddComponent<InputSystemUIInputModule>().AssignDefaultActions();

            // The same canvas also serves as GameManager's _messageCanvas.
            _screenCanvas = Ui.Canvas("HudCanvas");
            Transform canvas = _screenCanvas.transform;
            _manager.Set(("_messageCanvas", _screenCanvas));

            // Labels are 40 units tall, and their width defaults to 300.
            TextMeshProUGUI Label(string name, Transform parent, string text, float x, float y, float width = 300f)
            {
                TextMeshProUGUI label = Ui.Text(name, parent, text, new Vector2(x, y));
                label.rectTransform.sizeDelta = new Vector2(width, 40f);
                return label;
            }
            // Bars are 300 x 16, matching the labels' width, and take no raycasts.
            Image Bar(string name, Transform parent, float x, float y, Color color)
            {
                Image bar = Ui.Image(name, parent, new Vector2(x, y), new Vector2(300f, 16f));
                bar.color = color;
                bar.raycastTarget = false;
                return bar;
            }

            // The jet's pressure and water at the bottom left, the day at the top left.
            Transform hud = Ui.Panel("WaterJetHud", canvas, false).transform;
            // Left column at x -760, with rows 35 units apart.
            Label("PressureLabel", hud, "ДАВЛЕНИЕ", -760f, -360f);
            TextMeshProUGUI pressure = Label("PressureText", hud, "", -760f, -395f);
            Image pressureFill = Bar("PressureFill", hud, -760f, -425f, new Color(1f, 0.8f, 0.2f));
            Label("WaterLabel", hud, "ВОДА", -760f, -460f);
            TextMeshProUGUI water = Label("WaterText", hud, "", -760f, -495f);
            Image waterFill = Bar("WaterFill", hud, -760f, -525f, new Color(0.26f, 0.65f, 1f));
            _hud = hud.gameObject.AddComponent<WaterJetHud>().Set(
                ("_jet", _jet),
                ("_pressureText", pressure),
                ("_waterText", water),
                ("_dayText", Label("DayText", hud, "", -760f, 500f)),
                ("_dayStatus", Label("DayStatus", hud, "", -760f, 460f)),
                ("_cursorHint", Label("CursorHint", hud, "", 0f, -500f, 500f)),
                ("_pressureFill", pressureFill),
                ("_waterFill", waterFill));
            // _days: wired in BuildSampleShips.

            // Money and reputation at the top right, with the +N / -N popups that fly into them.
            var stats = (RectTransform)Ui.Panel("Stats", canvas, false).transform;
            Label("MoneyLabel", stats, "ДЕНЬГИ", 640f, 500f);
            Label("ReputationLabel", stats, "РЕПУТАЦИЯ", 640f, 460f);
            // The notice templates sit 40 units above the money text and 40 units below the
            // reputation text.
            stats.gameObject.AddComponent<StatsTracerUI>().Set(
                ("_moneyText", Label("MoneyText", stats, "0", 840f, 500f, 200f)),
                ("_reputationText", Label("ReputationText", stats, "0", 840f, 460f, 200f)),
                ("moneyNoticeTemplate", Label("MoneyNotice", stats, "", 840f, 540f, 200f)),
                ("reputationNoticeTemplate", Label("ReputationNotice", stats, "", 840f, 420f, 200f)),
                ("noticeParent", stats));

            // The shift banner.
            GameObject banner = Ui.Panel("NewDayBanner", canvas, false);
            GameObject bannerPanel = Ui.Object("NewDayPanel", banner.transform, new Vector2(0f, 300f), new Vector2(600f, 120f));
            Image bannerImage = bannerPanel.AddComponent<Image>();
            bannerImage.color = new Color(0f, 0f, 0f, 0.6f);
            bannerImage.raycastTarget = false;
            _newDayPanel = banner.AddComponent<NewDayPanelController>().Set(
                ("_panel", bannerPanel),
                ("_dayNumberText", Label("NewDayText", bannerPanel.transform, "", 0f, 0f, 500f)),
                ("_animator", bannerPanel.AddComponent<Animator>()));
            // _days: wired in BuildSampleShips.

            // The shift report: a modal window over the game.
            GameObject report = Ui.Panel("ShiftReport", canvas, false);
            GameObject reportPanel = Ui.Panel("ShiftReportPanel", report.transform);
            TextMeshProUGUI title = Label("ShiftReportTitle", reportPanel.transform, "", 0f, 300f, 600f);
            // rows, names and the panel's _values share one index. Row i sits at y 200 - 50 i,
            // from 200 for Accepted down to -100 for ReputationChange. Keep all three in the same
            // order and length.
            string[] rows = { "Принято заказов", "Выполнено успешно", "Провалено", "Клиентов с чаевыми", "Чаевые", "Доход", "Репутация" };
            string[] names = { "Accepted", "Successful", "Failed", "TippingCustomers", "Tips", "Income", "ReputationChange" };
            var values = new TMP_Text[rows.Length];
            for (int i = 0; i < rows.Length; i++)
            {
                Label(names[i] + "Label", reportPanel.transform, rows[i], -150f, 200f - 50f * i);
                values[i] = Label(names[i] + "Value", reportPanel.transform, "0", 200f, 200f - 50f * i, 200f);
            }
            // No listener here; the report panel receives the button itself.
            Button continueButton = Ui.Button("ContinueButton", reportPanel.transform, "Продолжить", new Vector2(0f, -250f));
            _reportPanel = report.AddComponent<ShiftReportPanel>().Set(
                ("_input", _input),
                ("_player", _player),
                ("_panel", reportPanel),
                ("_title", title),
                ("_values", values),
                ("_continueButton", continueButton),
                ("_buttonText", continueButton.GetComponentInChildren<TMP_Text>()));
            // _days, _statistics: wired in BuildSampleShips; _campaign in BuildSampleTutorial.

            // The campaign's ending choice: watch the ending or go on in endless mode.
            GameObject choice = Ui.Panel("EndingChoice", canvas, false);
            GameObject choicePanel = Ui.Panel("EndingChoicePanel", choice.transform);
            // The buttons get no listeners here; the choice panel receives them.
            _endingChoice = choice.AddComponent<EndingChoicePanel>().Set(
                ("_panel", choicePanel),
                ("_title", Label("EndingChoiceTitle", choicePanel.transform, "", 0f, 150f, 800f)),
                ("_watchButton", Ui.Button("WatchButton", choicePanel.transform, "Смотреть", new Vector2(-150f, -50f))),
                ("_endlessButton", Ui.Button("EndlessButton", choicePanel.transform, "Бесконечный режим", new Vector2(150f, -50f))),
                ("_input", _input));
            // _campaign: wired in BuildSampleTutorial.
        }
    }
}
