// Working the days and the tutorials, and the rules of days, shift statistics and tutorial steps they rest on.
using System.Linq;
using System.Reflection;
using SpaceWash.Dirt;
using SpaceWash.Endings;
using SpaceWash.Example;
using SpaceWash.Messages;
using SpaceWash.Movement;
using SpaceWash.Settings;
using SpaceWash.Ships;
using SpaceWash.Tutorials;
using SpaceWash.UI;
using UnityEngine;
using Xunit;

namespace SpaceWash.Tests
{
    public class DayTests
    {
        /// <summary>Day 1's tutorial steps as a player meets them; the last two leave the player on the ground, looking
        /// level, at full pressure, with day 1 running.</summary>
        public static readonly string[] DayOneTutorial =
        {
            "tap e",
            "tap mouse-left\npress mouse-left\nwait 0.5\nrelease mouse-left\ntap e",
            "scroll 3\nscroll -1\ntap e",
            "scroll 1\nlook 0 -80\npress mouse-left\nwait 2\nrelease mouse-left\ntap e\nlook 0 80\nwait 1",
            "tap e",
            "tap e",
        };

        /// <summary>Plays day 1's tutorial in SampleScene as a player and returns the display once the shift runs.</summary>
        public static string PlayDayOneTutorial() => Play.Do(string.Join("\n", DayOneTutorial));

        /// <summary>
        /// Looked up again on each read, so they follow the second Play.Start in the last test.
        /// </summary>
        private static DayManager Days => Play.Find<DayManager>();
        private static TutorialManager Tutorial => Play.Find<TutorialManager>();

        private static string EndShift()
        {
            Days.EndCurrentDay();
            // Up to 100 rounds of 0.5 s, 50 s of game time at most, each calling CheckOrder on
            // every ShipOrder found; the screen is returned even if the report state was never
            // reached, leaving the caller's asserts to fail.
            for (int i = 0; i < 100 && Days.State != DayState.AwaitingReport; i++)
            {
                foreach (ShipOrder order in Object.FindObjectsByType<ShipOrder>(FindObjectsSortMode.None)) order.CheckOrder();
                Play.Do("wait 0.5");
            }
            return Play.Screen();
        }

        [Fact]
        public void DayOneTutorialWaitsForEachRequirementThenStartsTheShift()
        {
            Play.Start("SampleScene");
            // Step texts in order; a non-null hint marks a step with a requirement, where pressing
            // E early keeps the same text and shows that hint, while a null one means the plain
            // continue hint.
            string[] texts = { "Добро пожаловать", "Зажмите левую кнопку", "Колесо мыши", "Отдача водомёта", "Корабли причаливают", "Правая кнопка" };
            string[] hints = { null, "Попробуйте пустить воду", "Увеличьте и уменьшите мощность", "Направьте воду вниз", null, null };
            string screen = Play.Do("wait 0.2");
            Assert.Contains("text DayStatus: ОБУЧЕНИЕ", screen);
            for (int i = 0; i < texts.Length; i++)
            {
                Assert.Contains("text Text: " + texts[i], screen);
                if (hints[i] != null)
                {
                    screen = Play.Do("tap e");
                    Assert.Contains("text Text: " + texts[i], screen);
                    Assert.Contains("text ContinueHint: " + hints[i], screen);
                }
                else Assert.Contains("text ContinueHint: Нажмите E, чтобы продолжить", screen);
                // Each entry meets its step's requirement before its tap e.
                screen = Play.Do(DayOneTutorial[i]);
            }
            Assert.DoesNotContain("ContinueHint", screen);
            Assert.Contains("text DayStatus: СМЕНА ИДЁТ", screen);
            Assert.Contains("text NewDayText: Смена 1", screen);
        }

        [Fact]
        public void ShiftRunsItsTimeWaitsForDepartureReportsAndContinuesToTheNextDay()
        {
            Play.Start("SampleScene");
            PlayDayOneTutorial();
            string screen = Play.Do("wait 5.2");
            // The shift banner is gone within 5.2 s, and the shift ends between 43.8 and 45.3 s
            // after the tutorial, when the status turns to waiting for departure.
            Assert.DoesNotContain("NewDayText", screen);
            Assert.Contains("text DayStatus: СМЕНА ИДЁТ", Play.Do("wait 38.6"));
            Assert.Contains("text DayStatus: ОЖИДАНИЕ ОТЛЁТА", Play.Do("wait 1.5"));
            screen = Play.Do("wait 15");
            Assert.Contains("text DayStatus: ИТОГИ СМЕНЫ", screen);
            Assert.Contains("text ShiftReportTitle: Смена 1 завершена", screen);
            foreach (string row in new[] { "Accepted: 1", "Successful: 0", "Failed: 1", "TippingCustomers: 0", "Tips: 0", "Income: 0", "ReputationChange: 0" })
                Assert.Contains($"text {row.Replace(":", "Value:")}\n", screen);
            Assert.Contains("cursor: free, visible", screen);
            Assert.True(Play.Find<InputProvider>().IsBlocked);
            screen = Play.Do("click ContinueButton");
            Assert.DoesNotContain("ShiftReportTitle", screen);
            Assert.Contains("cursor: free, visible", screen);
            Assert.Contains("text DayText: ДЕНЬ 2", screen);
            // Day 2 opens with the low-reputation greeting, which by the threshold test means
            // reputation under 1.
            Assert.Contains("text Text: Вчера клиенты остались недовольны", screen);
            screen = Play.Do("tap e\ntap e");
            Assert.Contains("text NewDayText: Смена 2", screen);
            Assert.Contains("text DayStatus: СМЕНА ИДЁТ", screen);
        }

        [Fact]
        public void DayWaitsForPreparationAndShipsAndReportHoldsTheNextDay()
        {
            Play.Start("SampleScene");
            Play.Do("wait 0.2");
            Days.StartNextDay();
            Assert.True(Days.IsPreparingDay);
            // StartNextDay during the tutorial changes nothing: day 0, still waiting.
            Assert.Equal((0, DayState.Waiting), (Days.CurrentDayNumber, Days.State));
            PlayDayOneTutorial();
            Play.Do("wait 6");
            Days.EndCurrentDay();
            Days.StartNextDay();
            // Ending day 1 early leaves no time but still waits for ships, and StartNextDay does
            // not skip that wait.
            Assert.Equal((1, DayState.WaitingForShips, 0f), (Days.CurrentDayNumber, Days.State, Days.RemainingSeconds));
            Assert.Contains("text DayStatus: ОЖИДАНИЕ ОТЛЁТА", Play.Do("wait 2"));
            EndShift();
            Play.Do("wait 5");
            Days.StartNextDay();
            // While the report is open, StartNextDay keeps day 1 and the report state.
            Assert.Equal((1, DayState.AwaitingReport, false), (Days.CurrentDayNumber, Days.State, Days.IsPreparingDay));
        }

        [Theory]
        [InlineData(1, 1, "Выбрать продолжение", "ИТОГИ СМЕНЫ")]
        [InlineData(1, 4, "Завершить", "ВСЕ ДНИ ЗАВЕРШЕНЫ")]
        [InlineData(2, 4, "Продолжить", "ОБУЧЕНИЕ")]
        public void ReportButtonNamesWhatContinueDoes(int days, int storyShifts, string label, string statusAfter)
        {
            Play.Start("SampleScene");
            // Reads the private _days array and trims it to the first days entries; the rows show
            // that this count and _storyShifts decide the button's label and where Continue leads.
            var all = (DayDefinition[])typeof(DayManager).GetField("_days", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Days);
            Days.Set(("_days", all.Take(days).ToArray()));
            Play.Find<CampaignEndings>().Set(("_storyShifts", storyShifts));
            PlayDayOneTutorial();
            Assert.Contains("text ContinueButtonText: " + label, EndShift());
            Assert.Contains("text DayStatus: " + statusAfter, Play.Do("click ContinueButton"));
        }

        /// <summary>
        /// Builds a bare ship with one WashProgressCollector child and begins an order on it with
        /// the given reward, tip and minimum cleanliness and a tip cleanliness of 0.
        /// </summary>
        private static ShipOrder Order(int reward, int tip, float minimum)
        {
            var data = ScriptableObject.CreateInstance<OrderData>();
            (data.BaseReward, data.TipReward, data.MinimumCleanliness, data.TipCleanliness) = (reward, tip, minimum, 0f);
            var ship = new GameObject("RigShip");
            new GameObject("Dirt").AddComponent<WashProgressCollector>().transform.SetParent(ship.transform);
            var order = ship.AddComponent<ShipOrder>();
            order.Begin(data, null);
            return order;
        }

        [Fact]
        public void ShiftStatisticsCountEachOrderAcceptedInTheShiftOnce()
        {
            Play.Start("SampleScene");
            Play.Do("wait 0.2");
            // Begun before the tutorial ends, so before the shift runs.
            ShipOrder early = Order(100, 0, 0f);
            GameManager.MANAGER.Reputation = 8f;
            PlayDayOneTutorial();
            early.CheckOrder();
            Order(-80, 0, 0f).CheckOrder();
            ShipOrder tipped = Order(100, 30, 0f);
            tipped.CheckOrder();
            // The same order is begun again and checked a second time.
            tipped.Begin(tipped.Data, null);
            tipped.CheckOrder();
            Order(100, 30, 50f).CheckOrder();
            string screen = EndShift();
            ShiftReport report = Play.Find<ShiftStatistics>().LastReport;
            // The tuple reads Accepted, Successful, Failed, TippingCustomers, Tips, TotalIncome.
            Assert.Equal((4, 2, 2, 1, 30, 130), (report.Accepted, report.Successful, report.Failed, report.TippingCustomers, report.Tips, report.TotalIncome));
            Assert.Contains("text ReputationChangeValue: -2\n", screen);
        }

        [Fact]
        public void SecondDayGreetingFollowsInclusiveReputationThresholds()
        {
            Play.Start("SampleScene");
            // Thresholds are inclusive: 20 gets the best greeting, 19.99 down to 1 the middle one,
            // below 1 the low one.
            foreach ((float reputation, string greeting) in new[] { (20f, "Отличная работа"), (19.99f, "Неплохая"), (1f, "Неплохая"), (0.99f, "Вчера клиенты") })
                Assert.StartsWith(greeting, Tutorial.SelectSecondDayGreeting(reputation).Text);
        }

        /// <summary>
        /// Step 1: one 0.1 s burst is too little and two more make it; step 2: raising pressure
        /// alone is not enough and lowering it completes; step 3: firing 1 s looking level fails,
        /// firing 2 s looking down passes.
        /// </summary>
        [Theory]
        [InlineData(1, "tap mouse-left\npress mouse-left\nwait 0.1\nrelease mouse-left", "press mouse-left\nwait 0.1\nrelease mouse-left\npress mouse-left\nwait 0.1\nrelease mouse-left")]
        [InlineData(2, "scroll 3", "scroll -1")]
        [InlineData(3, "scroll 1\npress mouse-left\nwait 1\nrelease mouse-left", "look 0 -80\npress mouse-left\nwait 2\nrelease mouse-left")]
        public void RequirementStepContinuesOnlyOnceMet(int step, string notEnough, string enough)
        {
            Play.Start("SampleScene");
            // Plays the first step entries, leaving the tutorial at step number step + 1; an E
            // after too little must not move on, an E after the rest must.
            Play.Do(string.Join("\n", DayOneTutorial.Take(step)));
            Play.Do(notEnough + "\ntap e");
            Assert.Equal(step + 1, Tutorial.CurrentStepNumber);
            Play.Do(enough + "\ntap e");
            Assert.Equal(step + 2, Tutorial.CurrentStepNumber);
        }

        [Fact]
        public void TutorialBubblesCloseOnePerPressFirstShownFirstAndNotWhileSettingsOrLoading()
        {
            Play.Start("SampleScene");
            Play.Do(string.Join("\n", DayOneTutorial.Take(4)));
            Assert.Equal(5, Tutorial.CurrentStepNumber);
            Play.Do("tap e");
            Assert.Equal(6, Tutorial.CurrentStepNumber);

            TutorialMessage first = Tutorial.CurrentMessage;
            TutorialMessage second = Object.Instantiate(first);
            // A copy of the open bubble, shown with the same message; while the first is open, the
            // copy cannot be continued.
            second.Show(first.CurrentMessage);
            Assert.False(second.TryContinue());
            Play.Do("tap escape");
            Assert.True(SettingsPanel.IsOpen);
            Play.Do("tap e");
            // With settings open, E does not advance the step.
            Assert.Equal(6, Tutorial.CurrentStepNumber);
            Play.Do("tap escape");
            Assert.True(first.TryContinue());
            Assert.False(second.TryContinue());
            Play.Do("wait 0.1");
            // Once the first closes, the copy continues only after 0.1 s more.
            Assert.True(second.TryContinue());

            Play.Start("SampleScene");
            SceneTransition.Load("MainMenu");
            Play.Do("tap e");
            // Right after SceneTransition.Load starts a load, E leaves the tutorial at step 1.
            Assert.Equal(1, Tutorial.CurrentStepNumber);
        }
    }
}
