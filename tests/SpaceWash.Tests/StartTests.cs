/*
 * Checks SampleScene right after start, the skybox rotator, and GameManager's clamps, change
 * events and single instance. Each test starts the scene through Play and then reads either the
 * display or the found components.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using SpaceWash.Environment;
using SpaceWash.Movement;
using SpaceWash.Weapon;
using UnityEngine;
using Xunit;

namespace SpaceWash.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Takes the first number after "skybox: rotation" and parses it with the invariant
        /// culture, so the decimal point reads the same on every locale.
        /// </summary>
        private static float Sky(string screen) =>
            float.Parse(Regex.Match(screen, @"skybox: rotation ([-\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

        [Fact]
        public void SampleSceneStartsWithFullColumnFedJetFreeCursorAndHud()
        {
            Play.Start("SampleScene");
            string screen = Play.Do("wait 0.2");
            Assert.Contains("cursor: free", screen);
            Assert.Contains("text PressureText: 0%", screen);
            Assert.Contains("text WaterText: 100 / 100", screen);
            Assert.Contains("text DayText: ДЕНЬ 1", screen);
            Assert.Contains("text DayStatus: ОБУЧЕНИЕ", screen);

            var column = Play.Find<WaterColumn>();
            var jet = Play.Find<WaterJet>();
            var player = Play.Find<PlayerController>();
            Assert.Equal(column.MaxWater, column.CurrentWater);
            Assert.Equal(column.MaxWater, jet.MaxWater);
            player.SetAttack(true);
            Assert.True(jet.IsFiring);
            player.SetAttack(false);

            // The outlet is taken as the position of the hose spline's first knot.
            Vector3 outlet = Play.Find<HoseController>().GetComponent<UnityEngine.Splines.SplineContainer>().Spline[0].Position;
            float before = Vector3.Distance(player.transform.position, outlet);
            player.SetPull(true);
            Play.Do("wait 1");
            // Pulling for one second has to bring the player more than 0.3 closer to the outlet.
            Assert.True(Vector3.Distance(player.transform.position, outlet) < before - 0.3f);
        }

        [Fact]
        public void SkyboxTurnsAtItsSpeedWrapsWithin360AndIsRestoredWhenDisabled()
        {
            Play.Start("SampleScene");
            Assert.Equal(1f, Sky(Play.Do("wait 1")), 1);
            var rotator = Play.Find<SkyboxRotator>();
            rotator.DegreesPerSecond = 300f;
            // Trace: about 1 after the first second, plus 300 × 2 = 600, gives 601, which wraps to
            // 241.
            Assert.Equal(241f, Sky(Play.Do("wait 2")), 0);
            rotator.DegreesPerSecond = -300f;
            // Turning backwards takes 241 - 300 = -59, which wraps to 301, so negative angles are
            // brought back into 0 to 360 as well.
            Assert.Equal(301f, Sky(Play.Do("wait 1")), 0);
            Assert.EndsWith("(Runtime)", RenderSettings.skybox.name);

            rotator.enabled = false;
            // Disabling sets the rotation back to 0 and puts back the original skybox in place of
            // the runtime copy.
            Assert.Equal(0f, Sky(Play.Do("wait 0.1")));
            Assert.DoesNotContain("(Runtime)", RenderSettings.skybox.name);
        }

        [Fact]
        public void GameManager_ClampsMoneyAndReputation_AnnouncesEveryChange_AndKeepsOneInstance()
        {
            Play.Start("SampleScene");
            GameManager manager = GameManager.MANAGER;
            int balanceEvents = 0, reputationEvents = 0;
            manager.OnBalanceChanged += () => balanceEvents++;
            manager.OnReputationChanged += () => reputationEvents++;

            // Money is kept between 0 and 999999, and each of the three sets raises the event,
            // including setting 999999 when it already holds 999999.
            manager.Money = -5;
            Assert.Equal(0, manager.Money);
            manager.Money = 1500000;
            Assert.Equal(999999, manager.Money);
            manager.Money = 999999;
            Assert.Equal(3, balanceEvents);

            // Reputation is kept between 0 and 100; each of the two sets raises the event.
            manager.Reputation = 150f;
            Assert.Equal(100f, manager.Reputation);
            manager.Reputation = -1f;
            Assert.Equal(0f, manager.Reputation);
            Assert.Equal(2, reputationEvents);

            var second = new GameObject("SecondManager").AddComponent<GameManager>();
            Play.Do("wait 0.1");
            // Unity's == is true for a destroyed object, so this shows the second manager removed
            // itself within the frame.
            Assert.True(second == null);
            Assert.Same(manager, GameManager.MANAGER);
        }
    }
}
