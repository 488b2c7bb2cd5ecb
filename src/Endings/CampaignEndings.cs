/*
 * Counts accepted ships over the story shifts from ShiftStatistics reports, picks an ending when
 * the final story shift is reported, and marks that ending unlocked. The same final report can
 * then show the choice panel, where the player either continues in endless mode or leaves for the
 * ending scene. TryShowChoice needs RecordReport to have run first, and ChoiceResolved lets only
 * one of the two choices take effect.
 */
using System.Collections.Generic;
using SpaceWash.Ships;
using SpaceWash.UI;
using UnityEngine;

namespace SpaceWash.Endings
{
    public sealed class CampaignEndings : MonoBehaviour
    {
        [SerializeField] private DayManager _days;
        [SerializeField] private ShiftStatistics _statistics;
        [SerializeField] private EndingChoicePanel _choice;
        [SerializeField] private EndingDefinition[] _endings;
        [Min(1)] [SerializeField] private int _storyShifts = 4;

        /// <summary>
        /// Holds the days already counted; a repeated report for the same day fails Add and adds
        /// nothing.
        /// </summary>
        private readonly HashSet<int> _reports = new();
        public int TotalAccepted { get; private set; }
        public EndingDefinition UnlockedEnding { get; private set; }
        public bool ChoiceResolved { get; private set; }
        public bool IsStoryReport
        {
            get
            {
                return !ChoiceResolved && !_days.IsEndlessMode
                    && _days.CurrentDayNumber == _storyShifts;
            }
        }

        private void OnEnable()
        {
            _statistics.OnReportReady += RecordReport;
        }

        private void OnDisable()
        {
            _statistics.OnReportReady -= RecordReport;
        }

        private void RecordReport(ShiftReport report)
        {
            // With four story shifts, a day-5 report or a second day-2 report leaves TotalAccepted
            // unchanged.
            if (report.DayNumber > _storyShifts || !_reports.Add(report.DayNumber)) return;
            TotalAccepted += report.Accepted;
            if (report.DayNumber != _storyShifts) return;
            // Without a GameManager the ending is judged at reputation 0.
            float reputation = GameManager.MANAGER != null
                ? GameManager.MANAGER.Reputation
                : 0f;
            UnlockedEnding = SelectEnding(TotalAccepted, reputation);
            if (UnlockedEnding != null)
            {
                EndingProgress.Unlock(UnlockedEnding.Id);
            }
        }

        /// <summary>
        /// Any matching non-fallback ending beats every fallback, and within each group the highest
        /// Priority wins, with ties keeping the earlier entry. Example: fallback F (priority 0)
        /// with matching A (1) and B (3) gives B, and if neither matches, F.
        /// </summary>
        public EndingDefinition SelectEnding(int accepted, float reputation)
        {
            EndingDefinition specific = null;
            EndingDefinition fallback = null;
            if (_endings == null) return null;
            foreach (EndingDefinition ending in _endings)
            {
                if (ending == null) continue;
                if (ending.IsFallback)
                {
                    if (fallback == null || ending.Priority > fallback.Priority)
                        fallback = ending;
                }
                else if (ending.Matches(accepted, reputation)
                    && (specific == null || ending.Priority > specific.Priority))
                {
                    specific = ending;
                }
            }
            return specific != null ? specific : fallback;
        }

        public bool TryShowChoice()
        {
            if (!IsStoryReport || UnlockedEnding == null || _choice == null) return false;
            _choice.Show(UnlockedEnding);
            return true;
        }

        public void ChooseEndless()
        {
            if (ChoiceResolved || UnlockedEnding == null
                || _days.State != DayState.AwaitingReport) return;
            ChoiceResolved = true;
            _choice.Hide();
            _days.StartEndlessMode();
        }

        public void WatchEnding()
        {
            if (ChoiceResolved || UnlockedEnding == null
                || _days.State != DayState.AwaitingReport) return;
            EndingDefinition ending = UnlockedEnding;
            // This check comes before ChoiceResolved is set, so a scene missing from the build
            // logs an error and leaves the choice open.
            if (!Application.CanStreamedLevelBeLoaded(ending.SceneName))
            {
                Debug.LogError("Ending scene is not enabled in Build Settings: "
                    + ending.SceneName, this);
                return;
            }
            ChoiceResolved = true;
            EndingPlaybackContext.Set(ending.Novel);
            _days.FinishCampaign();
            SceneTransition.Load(ending.SceneName);
        }
    }
}
