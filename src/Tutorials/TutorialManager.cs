/*
 * Runs scripted tutorial messages before days 1 and 2 by listening to DayManager.OnDayPreparing,
 * which holds the day until ContinuePreparedDay is called. For every other day it approves the
 * start at once. Each step spawns a TutorialMessage through MessageSpawner. The step's requirement
 * is checked every frame against the water jet and player body, and the result sets CanContinue
 * and the hint text. When a message finishes, the next step is shown. After the last step the
 * tutorial-finished event fires and the day is released.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using SpaceWash.Messages;
using SpaceWash.Ships;
using SpaceWash.Weapon;

namespace SpaceWash.Tutorials
{
    /// <summary>Reusable tutorial-step data. It contains the message, where it appears, and the rule for continuing.</summary>
    [Serializable]
    public sealed class TutorialStep
    {
        public MessageInfo Message;
        public Transform SpawnPoint;
        public Transform Source;
        /// <summary>
        /// With TutorialRequirement.None the player may continue at once. Other values must be
        /// achieved first, as checked in Update.
        /// </summary>
        public TutorialRequirement Requirement;
    }

    /// <summary>Plays a pre-configured tutorial sequence when its day is prepared. Drag any number of steps into both arrays.</summary>
    [DefaultExecutionOrder(-50)]
    [RequireComponent(typeof(MessageSpawner))]
    public sealed class TutorialManager : MonoBehaviour
    {
        [SerializeField] private DayManager _days;
        [SerializeField] private MessageSpawner _messageSpawner;
        [SerializeField] private WaterJet _waterJet;
        [SerializeField] private Rigidbody _playerBody;
        /// <summary>
        /// Used for day 1. A null or empty array skips straight to finishing the tutorial.
        /// </summary>
        [SerializeField] private TutorialStep[] _firstDaySteps;
        /// <summary>
        /// On day 2, step 0's Message is replaced by a reputation-based greeting. Its spawn point,
        /// source and requirement are still used.
        /// </summary>
        [SerializeField] private TutorialStep[] _secondDaySteps;

        [Header("Second day greeting")]
        [SerializeField] private MessageInfo _excellentGreeting;
        [SerializeField] private MessageInfo _goodGreeting;
        [SerializeField] private MessageInfo _poorGreeting;
        /// <summary>
        /// Reputation at or above this value gets the excellent greeting. Between _goodReputation
        /// and this value it gets the good one, and below that the poor one.
        /// </summary>
        [Min(0f), SerializeField] private float _excellentReputation = 20f;
        [Min(0f), SerializeField] private float _goodReputation = 1f;


        [SerializeField] private UnityEvent<int> _onTutorialFinished = new UnityEvent<int>();

        /// <summary>
        /// The step array of the day being prepared, indexed by _stepIndex.
        /// </summary>
        private TutorialStep[] _steps;
        private TutorialMessage _current;
        private int _stepIndex;
        private int _preparingDay;
        /// <summary>
        /// Per-step progress. ShowStep resets it, and Update accumulates it.
        /// </summary>
        private float _fireSeconds;
        private float _lastPressure;
        private float _startHeight;
        private bool _increasedPressure;
        private bool _decreasedPressure;
        private bool _requirementMet;

        public bool IsRunning { get; private set; }
        public int CurrentStepNumber => _stepIndex + 1;
        public TutorialMessage CurrentMessage => _current;

        private void OnEnable()
        {
            if (_messageSpawner == null) _messageSpawner = GetComponent<MessageSpawner>();
            // Subscribing here means the handler is attached by the time DayManager's Start begins
            // the first day, for objects loaded with the scene.
            if (_days != null) _days.OnDayPreparing += PrepareDay;
        }

        private void OnDisable()
        {
            if (_days != null) _days.OnDayPreparing -= PrepareDay;
            if (_current != null) _current.OnMessageFinished -= AdvanceStep;
            // Removes any tutorial message still on screen.
            if (_messageSpawner != null) _messageSpawner.CancelCurrent();
            _current = null;
            IsRunning = false;
        }

        private void PrepareDay(int day)
        {
            // Days other than 1 and 2 pass straight through, so DayManager continues at once.
            if (day != 1 && day != 2) { _days.ContinuePreparedDay(); return; }

            _preparingDay = day;
            _steps = day == 1 ? _firstDaySteps : _secondDaySteps;
            _stepIndex = 0;
            IsRunning = true;
            ShowStep();
        }

        public MessageInfo SelectSecondDayGreeting(float reputation)
        {
            // With the default thresholds 20 and 1, a reputation of 25 gets the excellent
            // greeting, 5 gets good, and 0.5 gets poor.
            if (reputation >= _excellentReputation) return _excellentGreeting;
            return reputation >= _goodReputation ? _goodGreeting : _poorGreeting;
        }

        private void ShowStep()
        {
            // Running past the last step is the normal way the tutorial ends.
            if (_steps == null || _stepIndex >= _steps.Length) { FinishTutorial(); return; }

            TutorialStep step = _steps[_stepIndex];
            if (step == null || step.SpawnPoint == null) { Debug.LogError("Assign a spawn point for every tutorial step.", this); return; }

            // The second day opens with a greeting chosen by the player's reputation.
            MessageInfo data = _preparingDay == 2 && _stepIndex == 0 ? SelectSecondDayGreeting(GameManager.MANAGER != null ? GameManager.MANAGER.Reputation : 0f) : step.Message;
            // The reputation comes from GameManager.MANAGER, or 0 without one, which gives the
            // poor greeting under the default thresholds.
            if (data == null) { Debug.LogError("Assign tutorial message data and spawn point for every step.", this); return; }

            _current = _messageSpawner.SpawnAt(data, step.SpawnPoint, step.Source, SpeechTone.Neutral) as TutorialMessage;
            if (_current == null) { Debug.LogError("TutorialManager requires a TutorialMessage prefab on its MessageSpawner.", this); return; }

            // Baselines are taken when the step appears, so pressure changes and height gains
            // count only from that moment.
            _fireSeconds = 0f; _increasedPressure = _decreasedPressure = false;
            _lastPressure = _waterJet != null ? _waterJet.Pressure : 0f;
            _startHeight = _playerBody != null ? _playerBody.position.y : 0f;
            // Steps without a requirement start out met, so Update skips them entirely.
            _requirementMet = step.Requirement == TutorialRequirement.None;
            _current.CanContinue = _requirementMet;
            // AdvanceStep runs when the player dismisses this message, which requires CanContinue.
            _current.OnMessageFinished += AdvanceStep;
            RefreshHint(step.Requirement);
        }

        private void Update()
        {
            // Once met, a requirement stays met. Update stops checking it, so CanContinue cannot
            // turn off again.
            if (!IsRunning || _current == null || _requirementMet) return;

            TutorialRequirement rule = _steps[_stepIndex].Requirement;
            if (_waterJet == null) return;
            if (rule == TutorialRequirement.FireWater)
            {
                // Firing time adds up across separate bursts. Two 0.15 s bursts reach the 0.25 s
                // needed.
                if (_waterJet.IsFiring) _fireSeconds += Time.deltaTime;
                _requirementMet = _fireSeconds >= 0.25f;
            }
            else if (rule == TutorialRequirement.ChangePressureBothWays)
            {
                float pressure = _waterJet.Pressure;
                // Each frame is compared with the previous one, with a 0.001 dead band. Both flags
                // stick once set, so the two directions may happen in any order.
                _increasedPressure |= pressure > _lastPressure + 0.001f;
                _decreasedPressure |= pressure < _lastPressure - 0.001f;
                _lastPressure = pressure;
                _requirementMet = _increasedPressure && _decreasedPressure;
            }
            else if (rule == TutorialRequirement.Jetpack)
            {
                // All conditions must hold in the same frame: firing with the jet aimed mostly
                // downward, moving upward, and more than 0.15 above the height recorded when the
                // step began.
                _requirementMet = _waterJet.IsFiring && _waterJet.Direction.y < -0.6f && _playerBody != null &&
                    _playerBody.linearVelocity.y > 0.1f && _playerBody.position.y > _startHeight + 0.15f;
            }

            _current.CanContinue = _requirementMet;
            RefreshHint(rule);
        }

        private void RefreshHint(TutorialRequirement requirement)
        {
            // The first text asks to continue once the requirement is met. The last text covers
            // Jetpack and any other unmet rule.
            string hint = _requirementMet ? "Нажмите E, чтобы продолжить" :
                requirement == TutorialRequirement.ChangePressureBothWays ? "Увеличьте и уменьшите мощность колесом мыши" :
                requirement == TutorialRequirement.FireWater ? "Попробуйте пустить воду левой кнопкой мыши" :
                "Направьте воду вниз и поднимитесь над землёй";
            _current.SetContinueHint(hint);
        }

        private void AdvanceStep()
        {
            // Unsubscribing before moving on keeps the finished message from advancing the
            // tutorial a second time.
            if (_current != null) _current.OnMessageFinished -= AdvanceStep;
            _current = null;
            _stepIndex++;
            ShowStep();
        }

        private void FinishTutorial()
        {
            IsRunning = false;
            // Listeners get the tutorial's day number before ContinuePreparedDay actually starts
            // that day.
            _onTutorialFinished?.Invoke(_preparingDay);
            _days.ContinuePreparedDay();
        }
    }
}
