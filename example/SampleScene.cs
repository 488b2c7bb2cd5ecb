// The host's part: composes SampleScene, the game's scene, in the order the Unity scene holds it.
using SpaceWash.Endings;
using SpaceWash.Environment;
using SpaceWash.Movement;
using SpaceWash.Ships;
using SpaceWash.UI;
using SpaceWash.Weapon;
using UnityEngine;

namespace SpaceWash.Example
{
    public static partial class Scenes
    {
        // References one part of the scene hands to the next, as a designer drags objects into fields.
        private static PlayerController _player;
        private static InputProvider _input;
        private static Camera _camera;
        private static WaterJet _jet;
        private static HoseController _hose;
        private static WaterColumn _column;
        private static WaterJetHud _hud;
        private static NewDayPanelController _newDayPanel;
        private static ShiftReportPanel _reportPanel;
        private static Canvas _screenCanvas;
        private static DayManager _days;
        private static ShiftStatistics _statistics;
        private static EndingChoicePanel _endingChoice;

        private static void BuildSampleScene()
        {
            BuildSamplePlayer();
            BuildSampleHud();
            BuildSampleShips();
            BuildSampleTerminal();
            BuildSampleTutorial();
        }
    }
}
