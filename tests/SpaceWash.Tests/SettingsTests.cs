// The settings panel, and the rules it rests on.
using SpaceWash.Movement;
using SpaceWash.Settings;
using UnityEngine;
using Xunit;

namespace SpaceWash.Tests
{
    /// <summary>
    /// Checks the settings panel through Play. Escape opens it over a paused game, and slider,
    /// dropdown and toggle changes apply at once and are saved under GameSettings.Prefix. A later
    /// run started with keepProgress loads them back, clamped to their ranges. The other tests call
    /// GameSettings and InputProvider directly to check the volume channels, each audio source's
    /// own base volume, and what closing the panel puts back.
    /// </summary>
    public class SettingsTests
    {
        [Fact]
        public void EscapePausesOnSavedSettingsWhoseChangesApplyAtOnceAndLastIntoTheNextRun()
        {
            Play.Start("SampleScene");
            // While paused, held keys, mouse look and attack must change nothing: the camera stays
            // at its start, no jet sound plays and time scale stays 0.
            string screen = Play.Do("tap mouse-left\ntap escape\npress w\npress mouse-left\nlook 100 0\nwait 0.5");
            Play.Shows(screen, "text MasterValue: 100%", "text SensitivityValue: 1.0", "shows 1920 × 1080", "cursor: free, visible",
                "camera: position (0.00, 1.60, 0.00), yaw 0.0");
            Assert.DoesNotContain("WaterJetAudio", screen);
            Assert.Equal(0f, Time.timeScale);
            Play.Do("release w\nrelease mouse-left");
            screen = Play.Do("set MasterSlider 0.5\nset MusicSlider 0.2\nset EffectsSlider 0.4\nwait 0.1");
            Play.Shows(screen, "text MasterValue: 50%", "sound BackgroundMusic: Music, level 0.05");
            // Dropdown index 0 and quality 1 with both toggles off are expected to give a 1280 ×
            // 720 window that is not fullscreen and has no vsync.
            Play.Do("set SensitivitySlider 2\nset ResolutionDropdown 0\nset QualityDropdown 1\nset FullscreenToggle 0\nset VsyncToggle 0\nclick ApplyButton");
            Assert.Equal((1280, 720, false, 1, 0), (Screen.width, Screen.height, Screen.fullScreen, QualitySettings.GetQualityLevel(), QualitySettings.vSyncCount));
            // After the panel closes, looking 100 at sensitivity 2 turns yaw to 200, where the
            // same look while paused left it at 0.
            screen = Play.Do("tap escape\nlook 100 0\npress mouse-left\nwait 0.3");
            Play.Shows(screen, "cursor: locked, hidden", "yaw 200.0", "sound WaterJetAudio: WaterStream, level 0.20");
            Assert.Equal(1f, Time.timeScale);

            // A second start with kept progress has to show every changed value again.
            Play.Start("SampleScene", keepProgress: true);
            Play.Shows(Play.Do("tap escape"), "MasterValue: 50%", "EffectsValue: 40%", "MusicValue: 20%", "SensitivityValue: 2.0",
                "shows 1280 × 720", "shows Низкое", "FullscreenToggle: interactable, tint (1.00, 1.00, 1.00, 1.00), off", "VsyncToggle: interactable, tint (1.00, 1.00, 1.00, 1.00), off");
            // The menu scene opens the same panel from MenuSettingsButton, and escape closes it
            // there.
            Play.Shows(Play.Do("click ReturnToMenuButton\nwait 2.5\nclick MenuSettingsButton"), "scene: MainMenu", "text SettingsTitle");
            Assert.DoesNotContain("text SettingsTitle", Play.Do("tap escape"));
        }

        [Fact]
        public void SavedValuesAreClampedOnLoadTheSavedResolutionIsOfferedAndQualityStaysInRange()
        {
            Play.Start("MainMenu");
            // Out-of-range saved values: Master 3 comes back as 100%, Effects -1 as 0%, Music 2 as
            // 100% and Sensitivity 9 as 3.0.
            foreach ((string key, float value) in new[] { ("Master", 3f), ("Effects", -1f), ("Music", 2f), ("Sensitivity", 9f) })
                PlayerPrefs.SetFloat(GameSettings.Prefix + key, value);
            // The saved 100 × 50 is expected to show as 640 × 360, and quality 42 as the highest
            // level.
            foreach ((string key, int value) in new[] { ("Width", 100), ("Height", 50), ("Quality", 42) })
                PlayerPrefs.SetInt(GameSettings.Prefix + key, value);
            PlayerPrefs.Save();
            Play.Start("MainMenu", keepProgress: true);
            Play.Shows(Play.Do("click MenuSettingsButton"), "MasterValue: 100%", "EffectsValue: 0%", "MusicValue: 100%", "SensitivityValue: 3.0",
                "shows 640 × 360", "shows Максимальное");
            Assert.Equal(5, SettingsPanel.Instance.resolutionDropdown.options.Count);
            Assert.Equal(1f, AudioListener.volume);
            // A negative quality is clamped to 0 both in memory and in the saved value.
            GameSettings.Instance.SetDisplay(800, 600, false, true, -4);
            Assert.Equal((0, 0), (GameSettings.Instance.Quality, PlayerPrefs.GetInt(GameSettings.Prefix + "Quality")));
        }

        [Fact]
        public void VolumeChannelsAreMasterEffectsAndMusicForAnyOtherNumber()
        {
            Play.Start("MainMenu");
            GameSettings settings = GameSettings.Instance;
            // Channel 0 is master, which also sets AudioListener.volume, channel 1 is effects and
            // channel 2 is music.
            settings.SetVolume(0, 0.3f);
            settings.SetVolume(1, 0.4f);
            settings.SetVolume(2, 0.5f);
            Assert.Equal((0.3f, 0.4f, 0.5f, 0.3f), (settings.Master, settings.Effects, settings.Music, AudioListener.volume));
            // Any other channel number goes to music, and 1.6 is clamped to 1 before it is saved.
            settings.SetVolume(7, 1.6f);
            Assert.Equal((0.3f, 0.4f, 1f), (PlayerPrefs.GetFloat("Settings.Master"), PlayerPrefs.GetFloat("Settings.Effects"), PlayerPrefs.GetFloat("Settings.Music")));
        }

        [Fact]
        public void CloseRestoresEachInputsOwnBlockTheTimeScaleAndTheCursor()
        {
            Play.Start("SampleScene");
            Play.Do("wait 0.1");
            var player = Play.Find<InputProvider>();
            var spare = new GameObject("SpareInput").AddComponent<InputProvider>();
            // The player input is blocked before the panel opens, so closing must leave it blocked
            // while unblocking the spare.
            player.SetBlocked(true);
            // A time scale other than 1 and a confined, hidden cursor show that closing restores
            // the earlier values rather than fixed defaults.
            Time.timeScale = 0.5f;
            (Cursor.lockState, Cursor.visible) = (CursorLockMode.Confined, false);
            Play.Do("tap escape");
            Assert.True(player.IsBlocked && spare.IsBlocked && Time.timeScale == 0f);
            Play.Do("tap escape");
            Assert.True(player.IsBlocked);
            Assert.False(spare.IsBlocked);
            Assert.Equal((0.5f, CursorLockMode.Confined, false), (Time.timeScale, Cursor.lockState, Cursor.visible));
        }

        [Fact]
        public void AVolumeSetByAnotherScriptBecomesTheSourcesNewBase()
        {
            Play.Start("MainMenu");
            // Two sources on one object check that each keeps its own base volume.
            var go = new GameObject("Engines");
            AudioSource left = go.AddComponent<AudioSource>(), right = go.AddComponent<AudioSource>();
            left.volume = right.volume = 0.8f;
            GameSettings.Instance.SetVolume(1, 0.5f);
            Play.Do("wait 0.6");
            // With effects at 0.5, each base of 0.8 becomes 0.4.
            Assert.Equal((0.4f, 0.4f), (left.volume, right.volume));
            left.volume = 0.6f;
            Play.Do("wait 0.1");
            // A volume set from outside becomes the new base: 0.6 × 0.5 gives 0.3, while the other
            // source stays at 0.4.
            Assert.Equal((0.3f, 0.4f), (left.volume, right.volume));
        }
    }
}
