/*
 * Drives SampleScene through Play as a player would and checks the text screen it returns. Each
 * test calls Play.Start, then feeds Play.Do newline-separated commands (tap, press, release, wait,
 * look, scroll) and asserts on the returned lines or on components got with Play.Find. Cam reads
 * the camera line of a screen, and the hose helpers read the knots of the scene's SplineContainer
 * spline. Most tests tap the left button first, because movement and looking act only while the
 * cursor is locked, as GameControl_NeedsLockedCursorUnblockedInputAndClosedSettings checks.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using SpaceWash.Environment;
using SpaceWash.Movement;
using SpaceWash.Settings;
using SpaceWash.Weapon;
using UnityEngine;
using UnityEngine.Splines;
using Xunit;

namespace SpaceWash.Tests
{
    public class ControlTests
    {
        // position x, y, z, yaw, pitch, fov
        private static float[] Cam(string screen)
        {
            // Takes the first camera line only; numbers may hold just digits, a minus and a point,
            // so with another decimal mark the groups come back empty and float.Parse throws a
            // FormatException.
            Match m = Regex.Match(screen, @"camera: position \(([-\d.]+), ([-\d.]+), ([-\d.]+)\), yaw ([-\d.]+), pitch ([-\d.]+), fov ([-\d.]+)");
            return Enumerable.Range(1, 6).Select(i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture)).ToArray();
        }

        private static Spline Hose() => Play.Find<SplineContainer>().Spline;

        /// <summary>
        /// Straight distance between the first and last knot, not the length along the curve, so a
        /// sagging hose reads shorter than it is.
        /// </summary>
        private static float HoseLength() => Vector3.Distance(Hose()[0].Position, Hose()[Hose().Count - 1].Position);

        private static float MiddleSag()
        {
            Spline s = Hose();
            int mid = s.Count / 2;
            // Height of the straight line between the end knots at the middle knot's fraction,
            // minus that knot's height: with 5 knots mid is 2 and the fraction 2/4, so ends at y 2
            // and 1 give 1.5, and a middle knot at 0.8 gives a sag of 0.7; the float divisor keeps
            // the fraction from truncating to 0.
            return Mathf.Lerp(((Vector3)s[0].Position).y, ((Vector3)s[s.Count - 1].Position).y, mid / (s.Count - 1f)) - ((Vector3)s[mid].Position).y;
        }

        [Fact]
        public void ClickCapturesCursor_WalkLookJumpOnceAndLand()
        {
            Play.Start("SampleScene");
            string screen = Play.Do("tap mouse-left\npress w\nwait 0.5");
            Assert.Contains("cursor: locked", screen);
            Assert.Contains("sound PlayerAudio: Walk", screen);
            // The player starts at z 0 (see the locked-cursor test), so z after about one second
            // of w means roughly 5 units per second.
            Assert.InRange(Cam(Play.Do("wait 0.5\nrelease w"))[2], 4.7f, 5.3f);

            // Yaw 90 is kept as given, while 500 of pitch stops at the 80 limit.
            float[] cam = Cam(Play.Do("look 90 0\nlook 0 500"));
            Assert.Equal(90f, cam[3], 1);
            Assert.Equal(80f, cam[4], 1);

            Assert.InRange(Cam(Play.Do("tap space\nwait 0.2\ntap space\nwait 0.25"))[1], 2.5f, 3f);
            Assert.Equal(1.6f, Cam(Play.Do("wait 1.5"))[1], 2);

            // A running jump with the key still held keeps its ground speed in the air.
            float runX = Cam(Play.Do("press w\nwait 0.3"))[0];
            // After the 90-degree turn w walks along x, so the x gained during the 0.5 s jump must
            // exceed 2.4.
            Assert.True(Cam(Play.Do("tap space\nwait 0.5\nrelease w"))[0] - runX > 2.4f);
        }

        [Theory]
        [InlineData("Ship", 5f, true)]
        [InlineData("Ship", 1f, false)]
        [InlineData("Untagged", 5f, false)]
        public void LandingSound_OnlyForHardLandingOnShip(string tag, float height, bool sound)
        {
            Play.Start("SampleScene");
            var deck = new GameObject("Deck").AddComponent<BoxCollider>();
            deck.gameObject.tag = tag;
            // The deck's top is at y 1 (centre 0.5, height 1) over x -1.5 to 1.5 and z 3.5 to 6.5,
            // so the player starts height units above it.
            deck.center = new Vector3(0f, 0.5f, 5f);
            deck.size = new Vector3(3f, 1f, 3f);
            Play.Find<PlayerController>().transform.position = new Vector3(0f, 1f + height, 5f);
            bool heard = false;
            // 30 steps of 0.05 s, 1.5 s in all; one frame with the landing sound is enough.
            for (int i = 0; i < 30; i++) heard |= Play.Do("wait 0.05").Contains("sound Player: Landing");
            Assert.Equal(sound, heard);
        }

        [Fact]
        public void HoldingLeftButtonSpraysDrainsJetpacksAndStopsWhenEmpty()
        {
            Play.Start("SampleScene");
            var jet = Play.Find<WaterJet>();
            ParticleSystem stream = jet.GetComponentInChildren<ParticleSystem>();
            var body = Play.Find<PlayerController>().GetComponent<Rigidbody>();
            // scroll 5 takes pressure to its top (see the wheel test) and look 0 -90 turns the
            // view down before firing starts.
            string screen = Play.Do("tap mouse-left\nscroll 5\nlook 0 -90\npress mouse-left\nwait 1");
            Assert.True(stream.isEmitting);
            Assert.Equal(125f, stream.emission.rateOverTime.constant);
            Assert.False(body.useGravity);
            Assert.Contains("sound WaterJetAudio: WaterStream", screen);
            Assert.Matches(@"text WaterText: 8[4-6] / 100", screen);
            Assert.True(Cam(screen)[1] > 1.65f);

            screen = Play.Do("release mouse-left\nwait 1");
            Assert.False(stream.isEmitting);
            // Water rises while not spraying: 84 to 86 after a second of spraying, 94 to 96 a
            // second after release.
            Assert.Matches(@"text WaterText: 9[4-6] / 100", screen);
            Assert.DoesNotContain("WaterJetAudio", screen);

            // With the column's automation off, 4.5 s of spraying must empty it to 0, after which
            // firing stops and gravity returns.
            Play.Find<WaterColumn>().SetAutomationEnabled(false);
            screen = Play.Do("press mouse-left\nwait 4.5");
            Assert.Contains("text WaterText: 0 / 100", screen);
            Assert.False(jet.IsFiring);
            Assert.True(body.useGravity);
            Play.Do("release mouse-left\npress mouse-left");
            Assert.False(jet.IsFiring);
        }

        [Fact]
        public void WheelMovesPressurePercentWithin0To100()
        {
            Play.Start("SampleScene");
            Play.Do("tap mouse-left");
            // scroll 5 and scroll -5 overshoot both ends, so the display must stop at 100% and 0%.
            Assert.Contains("text PressureText: 66%", Play.Do("scroll 1\nwait 0.1"));
            Assert.Contains("text PressureText: 100%", Play.Do("scroll 5\nwait 0.1"));
            Assert.Contains("text PressureText: 34%", Play.Do("scroll -1\nwait 0.1"));
            Assert.Contains("text PressureText: 0%", Play.Do("scroll -5\nwait 0.1"));
        }

        [Fact]
        public void RightButtonDrawsPlayerToColumn_HoseSagsWithNearnessAndStraightensFar()
        {
            Play.Start("SampleScene");
            Play.Do("tap mouse-left\nwait 0.5");
            float startSag = MiddleSag();
            Assert.True(startSag > 0.5f);

            Play.Do("tap space\npress mouse-right\nwait 1.5");
            Assert.True(HoseLength() <= 1.5f);
            Assert.True(MiddleSag() > startSag);

            Play.Do("release mouse-right\npress s\nwait 5");
            Assert.True(HoseLength() > 20f);
            Assert.InRange(MiddleSag(), -0.01f, 0.02f);
        }

        [Fact]
        public void GameControl_NeedsLockedCursorUnblockedInputAndClosedSettings()
        {
            Play.Start("SampleScene");
            Assert.Equal(0f, Cam(Play.Do("press w\nwait 0.3\nrelease w"))[2]);

            Play.Do("tap mouse-left\npress w\nwait 0.2");
            // Frees the cursor directly rather than by Escape; the held w and the new d must then
            // move the player neither on x nor on z.
            Cursor.lockState = CursorLockMode.None;
            float[] before = Cam(Play.Do("press d"));
            float[] after = Cam(Play.Do("wait 0.5"));
            Assert.Equal(before[0], after[0], 2);
            Assert.Equal(before[2], after[2], 2);
            Play.Do("release w\nrelease d");

            var input = Play.Find<InputProvider>();
            input.SetBlocked(true);
            Assert.Contains("cursor: free", Play.Do("tap mouse-left"));
            input.SetBlocked(false);
            Assert.Contains("cursor: locked", Play.Do("tap mouse-left"));

            string screen = Play.Do("tap escape\nlook 90 0");
            Assert.True(SettingsPanel.IsOpen);
            Assert.Contains("cursor: free", screen);
            // Escape opens settings and frees the cursor, so the look is ignored and yaw stays 0;
            // the second Escape closes them and the same look turns to 90.
            Assert.Equal(0f, Cam(screen)[3]);
            screen = Play.Do("tap escape\nlook 90 0");
            Assert.Contains("cursor: locked", screen);
            Assert.Equal(90f, Cam(screen)[3], 1);
        }

        [Fact]
        public void FreeingCursor_StopsFirePullAndHeldMovement()
        {
            Play.Start("SampleScene");
            var jet = Play.Find<WaterJet>();
            Play.Do("tap mouse-left\npress mouse-left\npress mouse-right\npress w\nwait 0.3");
            Assert.True(jet.IsFiring);
            // Two Escapes open and close settings while w and both mouse buttons stay pressed;
            // after that brief free cursor, firing must have stopped and the player must not move.
            float[] before = Cam(Play.Do("tap escape\ntap escape"));
            float[] after = Cam(Play.Do("wait 1"));
            Assert.False(jet.IsFiring);
            Assert.Equal(before[0], after[0], 2);
            Assert.Equal(before[2], after[2], 2);
        }

        [Fact]
        public void Water_OverdrawEmptiesAndFails_RefillStopsAtCapacity()
        {
            Play.Start("SampleScene");
            var column = Play.Find<WaterColumn>();
            Assert.True(column.ConsumeWater(30f));
            Assert.Equal(70f, column.CurrentWater, 3);
            Assert.False(column.ConsumeWater(150f));
            Assert.Equal(0f, column.CurrentWater);
            column.RefillWater(95f);
            Play.Do("wait 1");
            // A refill of 95 from 0 plus the rise during the second must stop at exactly 100.
            Assert.Equal(100f, column.CurrentWater);
        }

        /// <summary>
        /// Pressure clamps to 1 to 20; the rows fit NormalizedPressure = (pressure - 1) / 19, so
        /// 10.5 gives 9.5 / 19 = 0.5.
        /// </summary>
        [Theory]
        [InlineData(100f, 20f, 1f)]
        [InlineData(-5f, 1f, 0f)]
        [InlineData(10.5f, 10.5f, 0.5f)]
        public void Pressure_ClampedToRangeAndNormalized(float set, float pressure, float normalized)
        {
            Play.Start("SampleScene");
            var jet = Play.Find<WaterJet>();
            jet.Pressure = set;
            Assert.Equal(pressure, jet.Pressure, 3);
            Assert.Equal(normalized, jet.NormalizedPressure, 3);
        }

        [Fact]
        public void Hose_PullEndsAtStopDistanceRestoringFullLength_SpringOnlyPastLimit()
        {
            Play.Start("SampleScene");
            Play.Do("tap mouse-left\ntap space\npress mouse-right\nwait 1.5");
            float near = HoseLength();
            Assert.True(near <= 1.5f);
            Play.Do("press s\nwait 3");
            // Over 3 s of walking back the ends spread by 13.5 to 16 more; the next 3 s must add
            // under 12, so past that slack the hose holds back.
            float free = HoseLength() - near;
            Assert.InRange(free, 13.5f, 16f);
            float held = HoseLength();
            Play.Do("wait 3");
            Assert.True(HoseLength() - held < 12f);
        }

        [Fact]
        public void Fov_WidensWithSpeedOnlyWhileFiring()
        {
            Play.Start("SampleScene");
            Assert.Equal(60f, Cam(Play.Do("tap mouse-left\npress w\nwait 1"))[5]);
            Assert.True(Cam(Play.Do("press mouse-left\nwait 1"))[5] > 64f);
            // Field of view is 60 while only walking, above 64 after a second of firing while
            // walking, and exactly 60 again two seconds after release.
            Assert.Equal(60f, Cam(Play.Do("release mouse-left\nwait 2"))[5]);
        }
    }
}
