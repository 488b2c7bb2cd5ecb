// The campaign ending, ending novel, main menu, endings album, loading screen; and the rules they rest on.
using System.Collections.Generic;
using System.Reflection;
using SpaceWash.Endings;
using SpaceWash.Example;
using SpaceWash.Ships;
using SpaceWash.UI;
using UnityEngine;
using Xunit;

namespace SpaceWash.Tests
{
    /// <summary>
    /// Drives the campaign's ending flow through the Play harness: a played fourth-shift report,
    /// the ending choice, the novel scene, the main menu, the endings album and the loading
    /// transition. Some tests play real shifts with PlayUntilReport. Others build EndingDefinition
    /// assets with Ending and feed reports straight into CampaignEndings through Report, so the
    /// selection and counting rules are checked without playing. Each test begins with Play.Start,
    /// which wipes saved progress unless keepProgress is passed. Unlocks therefore reach a later
    /// start only where a test asks for that on purpose.
    /// </summary>
    public class EndingTests
    {
        /// <summary>
        /// Looks the DayManager up again on each use, so it always follows the scene that
        /// Play.Start loaded last.
        /// </summary>
        private static DayManager Days => Play.Find<DayManager>();

        /// <summary>
        /// Splitting on the line and subtracting one gives the number of occurrences. A screen
        /// holding the line three times splits into four pieces and gives 3; a screen without it
        /// gives 0.
        /// </summary>
        private static int Count(string screen, string line) => screen.Split(line).Length - 1;

        // Shifts pass quickly through the game's objects: each day ends at once and each docked order is sent dirty.
        private static string PlayUntilReport(int day, float reputation)
        {
            // Stops once the wanted day is awaiting its report. The cap of 600 rounds makes a
            // stuck game fail the later asserts instead of looping forever.
            for (int i = 0; i < 600 && !(Days.CurrentDayNumber == day && Days.State == DayState.AwaitingReport); i++)
            {
                // Set on every round so that the report is judged at the requested reputation; the
                // first test gets different endings from 30 and from 0.
                GameManager.MANAGER.Reputation = reputation;
                // A prepared day has to be continued before it runs; a day already running is
                // ended at once.
                if (Days.IsPreparingDay) Days.ContinuePreparedDay();
                else Days.EndCurrentDay();
                // Each ShipOrder found is checked straight away, so no shift waits on washing.
                foreach (ShipOrder order in Object.FindObjectsByType<ShipOrder>(FindObjectsSortMode.None)) order.CheckOrder();
                // Reports of earlier days are clicked past. On the target day nothing is clicked,
                // and the loop's next check ends it with that report still on screen.
                Play.Do(Days.State == DayState.AwaitingReport && Days.CurrentDayNumber < day ? "click ContinueButton" : "wait 0.5");
            }
            return Play.Screen();
        }

        /// <summary>
        /// Builds an in-memory ending. The accepted and reputation arguments fill the two Exclusive
        /// thresholds. The novel gets the given number of frames, each with the id as its text, so
        /// frames: 0 gives a novel with no frames at all.
        /// </summary>
        private static EndingDefinition Ending(string id, int priority = 0, bool fallback = false, int accepted = 0, float reputation = 0f,
            string scene = "EndingA", int frames = 1)
        {
            var ending = ScriptableObject.CreateInstance<EndingDefinition>();
            (ending.Id, ending.Priority, ending.IsFallback, ending.SceneName, ending.AcceptedClientsExclusive, ending.ReputationExclusive) =
                (id, priority, fallback, scene, accepted, reputation);
            ending.Novel = ScriptableObject.CreateInstance<NovelDefinition>();
            ending.Novel.Frames = new NovelFrame[frames];
            for (int i = 0; i < frames; i++) ending.Novel.Frames[i] = new NovelFrame { Text = id };
            return ending;
        }

        /// <summary>
        /// RecordReport is non-public, so it is reached by reflection and handed a ShiftReport
        /// carrying only a day and an accepted count.
        /// </summary>
        private static void Report(CampaignEndings campaign, int day, int accepted) =>
            typeof(CampaignEndings).GetMethod("RecordReport", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(campaign, new object[] { new ShiftReport(day, accepted, 0, 0, 0, 0, 0, 0f) });

        /// <summary>
        /// At reputation 30 the fourth report opens "own-business", saves it as unlocked, and Watch
        /// loads EndingA. At reputation 0 another ending opens; choosing endless play closes the
        /// choice and lets day 5 run to its own report and on to day 6.
        /// </summary>
        [Fact]
        public void FourthShiftReportUnlocksTheChosenEndingToWatchOrGoOnEndlessly()
        {
            Play.Start("SampleScene");
            Play.Shows(PlayUntilReport(4, 30f), "text ContinueButtonText: Выбрать продолжение");
            Play.Shows(Play.Do("click ContinueButton"), "text EndingChoiceTitle: Открыта концовка «Своё дело»");
            Assert.True(EndingProgress.IsUnlocked("own-business"));
            Play.Shows(Play.Do("click WatchButton\nwait 2.5"), "scene: EndingA", "Смены позади");

            Play.Start("SampleScene");
            PlayUntilReport(4, 0f);
            Play.Shows(Play.Do("click ContinueButton"), "«Долгая смена»");
            int accepted = Play.Find<CampaignEndings>().TotalAccepted;
            Assert.DoesNotContain("EndingChoiceTitle", Play.Do("click EndlessButton"));
            Play.Shows(PlayUntilReport(5, 0f), "text ShiftReportTitle: Смена 5 завершена", "text ContinueButtonText: Продолжить");
            // The endless fifth day is expected to reuse the configuration of one of days 2 to 4.
            Assert.InRange(Days.SelectedConfigurationDayNumber, 2, 4);
            // The count stays where the fourth report left it, since a report for a day past the
            // story does not add to it.
            Assert.Equal(accepted, Play.Find<CampaignEndings>().TotalAccepted);
            Play.Shows(Play.Do("click ContinueButton"), "text DayText: ДЕНЬ 6");
        }

        /// <summary>
        /// Text is typed out over time, so after 0.2 s only the start of the first frame shows.
        /// Presses by space, left click or enter reveal a frame in full or move to the next one,
        /// which starts typing again. A press on the last frame leads back to MainMenu.
        /// </summary>
        [Fact]
        public void NovelTypesEachFrameRevealsItOnAPressMovesOnAndReturnsToTheMenu()
        {
            Play.Start("EndingA");
            string screen = Play.Do("wait 0.2");
            Play.Shows(screen, "text Speaker: Диспетчер", "text NovelText: Непростые");
            Assert.DoesNotContain("заработать.", screen);
            Play.Shows(Play.Do("tap space"), "text NovelText: Непростые выдались смены. Клиентов мало, а репутацию ещё предстоит заработать.");
            Play.Shows(Play.Do("tap mouse-left\nwait 0.1"), "text NovelText: Вы сма");
            Play.Shows(Play.Do("tap enter\ntap enter\ntap enter"), "text NovelText: Отдохните. Корабли никуда не денутся.");
            Play.Shows(Play.Do("tap space\nwait 2.5"), "scene: MainMenu");
        }

        [Fact]
        public void MainMenuStartLoadsTheGameAndQuitEndsTheProgram()
        {
            Play.Start("MainMenu");
            Play.Shows(Play.Do("click StartButton\nwait 3"), "scene: SampleScene", "text DayText: ДЕНЬ 1");
            Play.Start("MainMenu");
            // Here the test expects Command to return false while a quit is requested.
            Assert.False(Program.Command("click QuitButton"));
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void AlbumShowsSavedUnlocksPlaysThemAndCloses()
        {
            Play.Start("MainMenu");
            // With progress wiped, all three cards show as locked and the count reads 0 of 3;
            // escape closes the album.
            string screen = Play.Do("click AlbumButton");
            Play.Shows(screen, "text UnlockedCountText: Открыто 0 из 3");
            Assert.Equal(3, Count(screen, "text CardTitle: Не открыто"));
            Assert.DoesNotContain("UnlockedCountText", Play.Do("tap escape"));
            // Written to saved progress, which the next start keeps only because it passes
            // keepProgress.
            EndingProgress.Unlock("legend");

            Play.Start("MainMenu", keepProgress: true);
            Play.Shows(Play.Do("click AlbumButton"), "text UnlockedCountText: Открыто 1 из 3", "text CardTitle: Легенда станции\ntext CardStatus: Концовка открыта",
                "button CardWatchButton: interactable, tint (1.00, 1.00, 1.00, 1.00)\ntext CardWatchButtonText: Смотреть");
            Assert.DoesNotContain("UnlockedCountText", Play.Do("click AlbumCloseButton"));
            Play.Shows(Play.Do("click AlbumButton\nclick EndingCard_legend/CardWatchButton\nwait 2.5"), "scene: EndingA", "Четыре смены");
        }

        [Fact]
        public void LoadingScreenFadesInCountsToHundredHoldsTimeAndFadesOut()
        {
            Play.Start("MainMenu");
            Play.Do("click StartButton");
            var shown = new List<string>();
            bool heldTime = false;
            // Samples the screen every 0.05 s for at most 60 rounds (3 s) while the load runs.
            for (int i = 0; i < 60 && SceneTransition.IsLoading; i++)
            {
                string screen = Play.Do("wait 0.05");
                // True only if the old scene was still shown, with the loading text and time
                // frozen at scale 0, during some sample.
                heldTime |= screen.Contains("ЗАГРУЗКА") && screen.Contains("scene: MainMenu") && Time.timeScale == 0f;
                // The percent is cut from after the label to the end of its line, and stays null
                // when the label is absent.
                string percent = screen.Contains("text PercentText: ") ? screen.Split("text PercentText: ")[1].Split('\n')[0] : null;
                // Only changes are recorded, so the expected 0%, 95%, 100% means no other value
                // was ever shown.
                if (percent != null && (shown.Count == 0 || shown[^1] != percent)) shown.Add(percent);
            }
            Assert.True(heldTime);
            Assert.Equal(new[] { "0%", "95%", "100%" }, shown);
            Play.Shows(Play.Screen(), "scene: SampleScene");
            Assert.DoesNotContain("TransitionOverlay", Play.Screen());
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void EndingChoiceTakesTheHighestPriorityStrictMatchElseTheBestFallback()
        {
            Play.Start("MainMenu");
            // The component is added to an inactive object, so Unity runs none of its Awake or
            // other callbacks; the array is then handed to Set under the name _endings.
            CampaignEndings Campaign(params EndingDefinition[] endings)
            {
                var go = new GameObject("Campaign");
                go.SetActive(false);
                return go.AddComponent<CampaignEndings>().Set(("_endings", endings));
            }
            // Trace: high needs accepted above 2 and reputation above 10. At (3, 10.5) both low
            // and high match, and high wins on priority 5 over 1. At (2, 10.5) or (3, 10) high
            // fails its strict bound, leaving low. At (0, 50) low fails too, since 0 is not above
            // 0. The fallbacks then decide, and best wins on priority 9 over 0, even though a
            // strict match at priority 1 would have beaten it.
            EndingDefinition low = Ending("low", 1), high = Ending("high", 5, accepted: 2, reputation: 10f), best = Ending("best", 9, true);
            CampaignEndings campaign = Campaign(low, Ending("fallback", 0, true), high, best, null);
            Assert.Same(high, campaign.SelectEnding(3, 10.5f));
            Assert.Same(low, campaign.SelectEnding(2, 10.5f));
            Assert.Same(low, campaign.SelectEnding(3, 10f));
            Assert.Same(best, campaign.SelectEnding(0, 50f));
            // With no strict match and no fallback, or only a null entry, nothing is chosen.
            Assert.Null(Campaign(low).SelectEnding(0, 0f));
            Assert.Null(Campaign(null).SelectEnding(9, 99f));
        }

        [Fact]
        public void ReportsCountOncePerDayOnlyForStoryShiftsAndTheLastPicksTheEnding()
        {
            Play.Start("SampleScene");
            var campaign = Play.Find<CampaignEndings>();
            GameManager.MANAGER.Reputation = 20f;
            // The repeated day 1 counts once (2), day 5 lies past the story and is ignored, and
            // day 2 adds 1, for 3 in all. No ending is picked before day 4.
            foreach ((int day, int accepted) in new[] { (1, 2), (1, 2), (5, 9), (2, 1) }) Report(campaign, day, accepted);
            Assert.Equal(3, campaign.TotalAccepted);
            Assert.Null(campaign.UnlockedEnding);
            // Day 4 adds 1 for a total of 4; at reputation 20 that picks "own-business" and saves
            // its unlock.
            Report(campaign, 4, 1);
            Assert.Equal("own-business", campaign.UnlockedEnding.Id);
            Assert.True(EndingProgress.IsUnlocked("own-business"));
        }

        [Fact]
        public void WatchAndEndlessWaitForTheReportAndAMissingSceneLeavesTheChoiceOpen()
        {
            Play.Start("SampleScene");
            Play.Do("wait 0.1");
            // The only ending is a fallback, so the day-4 report always picks it, yet its scene
            // cannot be loaded.
            var campaign = Play.Find<CampaignEndings>().Set(("_endings", new[] { Ending("lost", fallback: true, scene: "Nowhere") }));
            Report(campaign, 4, 0);
            // The report is recorded while the day is not awaiting its report, so these two calls
            // change nothing.
            campaign.WatchEnding();
            campaign.ChooseEndless();
            Assert.False(campaign.ChoiceResolved || Days.IsEndlessMode || SceneTransition.IsLoading);
            Days.ContinuePreparedDay();
            Days.EndCurrentDay();
            Play.Do("wait 0.1");
            Assert.Equal(DayState.AwaitingReport, Days.State);
            // Once the report is up, watching still fails on the missing scene and leaves the
            // choice open, while endless play resolves it.
            campaign.WatchEnding();
            Assert.False(campaign.ChoiceResolved || SceneTransition.IsLoading);
            campaign.ChooseEndless();
            Assert.True(campaign.ChoiceResolved && Days.IsEndlessMode);
        }

        [Fact]
        public void AlbumSkipsBlankAndRepeatedIdsAndPlaysOnlyUnlockedPlayableEndings()
        {
            Play.Start("MainMenu");
            // legend is the first ending of the shown scenes; silent has no frames, lost names a
            // scene that cannot load, and locked is never unlocked.
            EndingDefinition legend = Scenes.Endings[0], silent = Ending("silent", frames: 0), lost = Ending("lost", scene: "Nowhere"), locked = Ending("locked");
            foreach (string id in new[] { " ", "legend", "silent", "lost" }) EndingProgress.Unlock(id);
            // A blank id must not be saved under the unlock key.
            Assert.Equal(0, PlayerPrefs.GetInt("SpaceWash.Endings.Unlocked. ", 0));
            // Of these seven entries, the blank id, the second "legend" and the null are skipped,
            // leaving four cards. Three of them are unlocked, and two of those (silent and lost)
            // cannot be played.
            var album = Play.Find<EndingAlbumPanel>().Set(("endings", new[] { Ending(" "), legend, Ending("legend"), silent, lost, locked, null }));
            // Play is expected to fail before the album has been opened.
            Assert.False(album.Play(legend));
            string screen = Play.Do("click AlbumButton");
            Play.Shows(screen, "text UnlockedCountText: Открыто 3 из 4");
            Assert.Equal(4, album.CardCount);
            Assert.Equal(2, Count(screen, "text CardStatus: Заставка пока недоступна"));
            Assert.False(album.Play(silent) || album.Play(lost) || album.Play(locked));
            Assert.True(album.Play(legend));
            // A repeat right after also fails, as the loader refuses a second load while one is
            // running.
            Assert.False(album.Play(legend));
        }

        [Fact]
        public void LoaderRefusesAnUnknownSceneAndASecondLoadWhileLoading()
        {
            Play.Start("MainMenu");
            // An unknown scene is refused without starting any load; after that, a valid load is
            // accepted and any other is refused until it finishes.
            Assert.False(SceneTransition.Load("Nowhere") || SceneTransition.IsLoading);
            Assert.True(SceneTransition.Load("EndingA"));
            Assert.False(SceneTransition.Load("SampleScene"));
            Play.Shows(Play.Do("wait 2.5"), "scene: EndingA");
        }

        /// <summary>
        /// A novel placed in EndingPlaybackContext is played by the next EndingA load only. The
        /// following load falls back to the scene's own novel, and a handed-over novel with no
        /// frames sends the scene back to MainMenu.
        /// </summary>
        [Fact]
        public void HandedOverNovelPlaysOnceAndAnEmptyNovelReturnsToTheMenu()
        {
            Play.Start("MainMenu");
            EndingPlaybackContext.Set(Scenes.Endings[0].Novel);
            SceneTransition.Load("EndingA");
            Play.Shows(Play.Do("wait 2.5"), "Четыре смены");
            SceneTransition.Load("EndingA");
            Play.Shows(Play.Do("wait 2.5"), "text NovelText: Непростые");
            EndingPlaybackContext.Set(ScriptableObject.CreateInstance<NovelDefinition>());
            SceneTransition.Load("EndingA");
            Play.Shows(Play.Do("wait 5"), "scene: MainMenu");
        }
    }
}
