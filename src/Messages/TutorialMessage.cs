/*
 * Message that stays up until the E key or a TryContinue call completes it. Shown tutorial
 * messages queue in show order, and only the oldest one can be continued. The static frame stamp
 * lets one key press complete at most one message, even though every instance checks the key in
 * its own Update.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using SpaceWash.Settings;
using SpaceWash.UI;

namespace SpaceWash.Messages
{
    public sealed class TutorialMessage : IdleMessage
    {
        private static readonly List<TutorialMessage> Pending = new List<TutorialMessage>();
        private static int _consumedFrame = -1;

        public bool CanContinue { get; set; } = true;

        protected override bool WaitsForInput => true;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetQueue()
        {
            Pending.Clear();
            _consumedFrame = -1;
        }

        protected override void OnShown()
        {
            if (!Pending.Contains(this))
                Pending.Add(this);
        }

        protected override void OnHidden()
        {
            Pending.Remove(this);
        }

        protected override void Update()
        {
            if (Application.isFocused && Keyboard.current != null &&
                Keyboard.current.eKey.wasPressedThisFrame)
                TryContinue();
        }

        public bool TryContinue()
        {
            if (SettingsPanel.IsOpen || SceneTransition.IsLoading)
                return false;
            if (!CanContinue || !IsShowing || Pending.Count == 0 ||
                Pending[0] != this || _consumedFrame == Time.frameCount)
                return false;

            // Example: with A and B pending, pressing E completes A and B becomes first, but B's
            // check in the same frame fails on the stamp.
            _consumedFrame = Time.frameCount;
            CompleteMessage();
            return true;
        }
    }
}
