// The host's part: SampleScene's terminal: a world-space screen left of the start, clicked with the crosshair, holding the order cards and the equipment upgrades.
using SpaceWash.Environment;
using SpaceWash.Ships;
using SpaceWash.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        /// <summary>
        /// Layer 5 is Unity's built-in UI layer. The same number sets the terminal's layer and, as
        /// the bit 1 &lt;&lt; 5 = 32, the cursor's screenLayer mask.
        /// </summary>
        private const int TerminalLayer = 5;

        private static void BuildSampleTerminal()
        {
            // 1.6 x 1 m, 2.2 m ahead and 1.3 m to the left, turned to face the player's start.
            Canvas terminal = Ui.Canvas("Terminal", RenderMode.WorldSpace);
            terminal.worldCamera = _camera;
            var rect = (RectTransform)terminal.transform;
            rect.sizeDelta = new Vector2(1600f, 1000f);
            // 1600 x 1000 canvas units at scale 0.001 give 1.6 x 1 m.
            rect.localScale = Vector3.one * 0.001f;
            rect.position = new Vector3(-1.3f, 1.5f, 2.2f);
            // Forward is the flat direction from the world origin to the terminal. A world-space
            // canvas shows its face opposite its forward axis, so it is read from the origin's
            // side.
            rect.rotation = Quaternion.LookRotation(new Vector3(-1.3f, 0f, 2.2f));
            terminal.gameObject.layer = TerminalLayer;
            // The collider is sized in canvas units and scaled with the canvas to 1.6 x 1 x 0.02
            // m, giving physics raycasts on the terminal layer a surface to hit.
            terminal.gameObject.AddComponent<BoxCollider>().size = new Vector3(1600f, 1000f, 20f);
            terminal.gameObject.AddComponent<Image>().color = new Color(0.05f, 0.08f, 0.12f);

            // The order cards, one per ship at a dock.
            GameObject cards = Ui.Object("OrderCards", rect, new Vector2(-400f, 0f), new Vector2(700f, 900f));
            Ui.Text("OrdersTitle", cards.transform, "ЗАКАЗЫ", new Vector2(0f, 420f));
            cards.AddComponent<CardColumn>();
            // This needs BuildSampleShips to have run, since it put the ShipSpawner on the
            // DayManager object. Here the spawner receives the cards' parent and the card prefab.
            _days.GetComponent<ShipSpawner>().Set(("_clientsPlaceHolder", cards.transform), ("_order", BuildOrderCardPrefab()));

            // The six upgrades, each a row: its description, its buy button with the price, and its level bar beside it.
            GameObject panel = Ui.Object("Upgrades", rect, new Vector2(400f, 0f), new Vector2(750f, 900f));
            Ui.Text("UpgradesTitle", panel.transform, "УЛУЧШЕНИЯ", new Vector2(0f, 420f));
            var upgrades = panel.AddComponent<EquipmentUpgradeSystem>();
            (TextMeshProUGUI description, TextMeshProUGUI price) Row(string name, int index, int levels, UnityAction upgrade)
            {
                // Rows step down 135 units from 320, so indices 0 to 5 sit at 320, 185, 50, -85,
                // -220 and -355, each 120 units tall.
                GameObject row = Ui.Object(name + "Upgrade", panel.transform, new Vector2(0f, 320f - 135f * index), new Vector2(750f, 120f));
                TextMeshProUGUI description = Ui.Text(name + "Description", row.transform, "", new Vector2(-150f, 0f));
                description.rectTransform.sizeDelta = new Vector2(420f, 110f);
                Button button = Ui.Button(name + "Button", row.transform, "", new Vector2(230f, 20f), upgrade);
                GameObject level = Ui.Object(name + "Level", row.transform, new Vector2(230f, -35f), new Vector2(250f, 24f));
                var segments = new Image[levels];
                // Segments are 28 units wide and 32 apart, starting at -110, so five levels end at
                // 18. Automation's single level is just the first segment.
                for (int i = 0; i < levels; i++)
                    segments[i] = Ui.Image(name + "Segment" + (i + 1), level.transform, new Vector2(-110f + 32f * i, 0f), new Vector2(28f, 14f));
                TextMeshProUGUI levelText = Ui.Text(name + "LevelText", level.transform, "", new Vector2(100f, 0f));
                levelText.rectTransform.sizeDelta = new Vector2(60f, 24f);
                level.AddComponent<UpgradeLevelView>().Set(("segments", segments), ("levelText", levelText));
                // Returns the description and the text inside the buy button; the button text is
                // what EquipmentUpgradeSystem receives as its ButtonText field.
                return (description, button.GetComponentInChildren<TextMeshProUGUI>());
            }
            // Each button calls its own upgrade method on the one EquipmentUpgradeSystem. Each
            // row's texts are matched to that system's fields by name in the Set call below.
            var power = Row("Power", 0, 5, upgrades.UpgradeMaxPower);
            var washPower = Row("WashPower", 1, 5, upgrades.UpgradeWashPower);
            var hose = Row("Hose", 2, 5, upgrades.UpgradeHoseLength);
            var automation = Row("Automation", 3, 1, upgrades.UpgradePumpAutomation);
            var regen = Row("Regen", 4, 5, upgrades.UpgradeRegenSpeed);
            var capacity = Row("Capacity", 5, 5, upgrades.UpgradeMaxCapacity);
            upgrades.Set(
                ("waterJet", _jet), ("hoseController", _hose), ("waterColumn", _column),
                ("powerDescriptionText", power.description), ("powerButtonText", power.price),
                ("washPowerDescriptionText", washPower.description), ("washPowerButtonText", washPower.price),
                ("hoseDescriptionText", hose.description), ("hoseButtonText", hose.price),
                ("automationDescriptionText", automation.description), ("automationButtonText", automation.price),
                ("regenDescriptionText", regen.description), ("regenButtonText", regen.price),
                ("capacityDescriptionText", capacity.description), ("capacityButtonText", capacity.price));

            // The crosshair drawn where the view's centre meets the screen, last so it is on top.
            Image crosshair = Ui.Image("Crosshair", rect, default, new Vector2(24f, 24f));
            // raycastTarget is off so the crosshair, which sits at the point being clicked, does
            // not take the GraphicRaycaster's hit itself.
            crosshair.raycastTarget = false;
            terminal.gameObject.AddComponent<VirtualCursor>().Set(
                ("playerCamera", _camera),
                ("cursorImage", crosshair.rectTransform),
                ("graphicRaycaster", terminal.GetComponent<GraphicRaycaster>()),
                ("canvasRect", rect),
                ("screenLayer", (LayerMask)(1 << TerminalLayer)));
        }

        /// <summary>Stacks the order cards top down, as a VerticalLayoutGroup does in the Unity project (the stand-in has none).</summary>
        private sealed class CardColumn : MonoBehaviour
        {
            /// <summary>
            /// Positions are recomputed every frame, so cards added or removed are restacked at
            /// once. GetComponentsInChildren skips inactive cards by default.
            /// </summary>
            private void LateUpdate()
            {
                float y = 230f;
                foreach (SpaceShipOrderPlacer card in GetComponentsInChildren<SpaceShipOrderPlacer>())
                {
                    ((RectTransform)card.transform).anchoredPosition = new Vector2(0f, y);
                    // Slots step down 320 units from 230: the first card sits at 230 and the
                    // second at -90, which leaves 20 units between 300-unit cards.
                    y -= 320f;
                }
            }
        }

        /// <summary>The order card: customer, transport, time left and cleanliness, with the Send button.</summary>
        private static SpaceShipOrderPlacer BuildOrderCardPrefab()
        {
            GameObject card = Engine.CreatePrefab("OrderCard");
            var rect = card.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(680f, 300f);
            // 230 matches CardColumn's top slot, so a lone card already sits where the column
            // would place it.
            rect.anchoredPosition = new Vector2(0f, 230f);
            var panel = card.AddComponent<Image>();
            panel.color = new Color(0.15f, 0.2f, 0.28f);
            // The four text lines sit at x -100 and y 110, 65, 20 and -25; the two icons sit at x
            // 260, to the right of the text.
            TextMeshProUGUI Line(string name, float y) => Ui.Text(name, card.transform, "", new Vector2(-100f, y));
            Image Icon(string name, float y)
            {
                Image icon = Ui.Image(name, card.transform, new Vector2(260f, y), new Vector2(90f, 90f));
                icon.raycastTarget = false;
                return icon;
            }
            // The Send button is passed as _sendBtn with no click action bound here.
            return card.AddComponent<SpaceShipOrderPlacer>().Set(
                ("_cutomerNameText", Line("CustomerNameText", 110f)),
                ("_vehicleNameText", Line("VehicleNameText", 65f)),
                ("_timeLeftText", Line("TimeLeftText", 20f)),
                ("_cleanLevelText", Line("CleanLevelText", -25f)),
                ("_questPanel", panel),
                ("_vehicleIcon", Icon("VehicleIcon", 75f)),
                ("_orderIcon", Icon("OrderIcon", -30f)),
                ("_sendBtn", Ui.Button("SendButton", card.transform, "Отправить", new Vector2(0f, -100f))));
        }
    }
}
