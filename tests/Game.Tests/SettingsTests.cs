/*
 * Checks that settings change music, sound, video recording and language, that a second game
 * started on the same data path gets them back, that unsupported recording is refused, and how
 * sounds are played. Each scenario starts the game, taps through the settings popup and returns
 * one string that its [Fact] compares.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SettingsTests : GameFixture
    {
        static string Toggles()
        {
            // Each toggle's name with "ToggleButton" or "Toggle" removed and "+" for on or "-" for
            // off, for example "music+".
            return string.Join(" ", UnityEngine.Object.FindObjectsOfType<Toggle>().Select(t => t.name.Replace("ToggleButton", "").Replace("Toggle", "") + (t.isOn ? "+" : "-")));
        }

        static string Change(string url, string data)
        {
            StartGame(url, data, true);
            Tap("settingsButton");
            string before = Toggles();
            Tap("musicToggle");
            Tap("soundToggle");
            Tap("videoRecordingToggleButton");
            Tap("languageDropdown", "German");
            Tap("languageDropdown", "Polnisch");
            // The expected result has music and sound muted, recording on, German as the current
            // language and the label "Deutsch".
            return before + ", " + ThemeMusic.instance.Mute + SoundManager.instance.SoundMute + DataBank.userModel.IsVideoRecordingAvaliable
                + " " + LocalizationManager.CurrentLanguage + " " + GameObject.Find("label").GetComponent<Text>().text;
        }

        static string Reopen(string url, string data)
        {
            StartGame(url, data, true);
            Tap("settingsButton");
            // Run in a second Device.Run after Change, it must find the toggles and language
            // restored and the muted music's volume at 0.
            return Toggles() + " " + GameObject.Find("label").GetComponent<Text>().text + " " + ThemeMusic.instance.GetComponent<AudioSource>().volume;
        }

        [Fact]
        public void SettingsChangeTheMusicSoundRecordingAndLanguageAndAreKeptAcrossARestart()
        {
            Assert.Equal("videoRecording- music+ sound+, TrueTrueTrue German Deutsch",
                Device.Run<string>((Func<string, string, string>)Change, server.BaseUrl, dataPath));
            Assert.Equal("videoRecording+ music- sound- Deutsch 0",
                Device.Run<string>((Func<string, string, string>)Reopen, server.BaseUrl, dataPath));
        }

        static string Unsupported(string url, string data)
        {
            StartGame(url, data, true);
            // With recording unsupported, tapping the toggle must open an InfoPopup with the
            // message and leave the toggle and the user flag off.
            Everyplay.StandInSupported = false;
            Tap("settingsButton");
            Tap("videoRecordingToggleButton");
            return ApplicationManager.instance.PopupManager.CurrentPopup.name + ": " + GameObject.Find("infoText").GetComponent<Text>().text + " " + Toggles() + " " + DataBank.userModel.IsVideoRecordingAvaliable;
        }

        [Fact]
        public void RecordingUnsupportedOpensTheInfoPopupAndTheToggleStaysOff()
        {
            Assert.Equal("InfoPopup(Clone): Video recording is not supported on this device. videoRecording- music+ sound+ False",
                Device.Run<string>((Func<string, string, string>)Unsupported, server.BaseUrl, dataPath));
        }

        static string Sounds(string url, string data)
        {
            StartGame(url, data, true);
            // The first sound played is the theme, and its volume is read at that moment; the
            // expected value is 0.8.
            string music = Audio.Played.First().Key + " " + ThemeMusic.instance.GetComponent<AudioSource>().volume;
            Audio.Played.Clear();
            Tap("settingsButton");
            Tap("closeButton");
            string popup = string.Join(" ", Audio.Played.Select(p => p.Key));
            Audio.Played.Clear();
            // Played twice in one frame, yet the expected list has one ui_coin_counter, so the
            // repeat is dropped.
            SoundManager.instance.PlaySound(SoundType.ui_coin_counter);
            SoundManager.instance.PlaySound(SoundType.ui_coin_counter);
            Player.Run(0.5f);
            // The expected key is dots_collision_1 or dots_collision_2, which the pattern accepts
            // either way.
            SoundManager.instance.PlaySound(SoundType.game_dotsCollision);
            string twice = string.Join(" ", Audio.Played.Select(p => p.Key));
            Audio.Played.Clear();
            // With sound muted, opening settings must play nothing, so the count is 0.
            SoundManager.instance.SoundMute = true;
            Tap("settingsButton");
            return music + ", " + popup + ", " + twice + ", " + Audio.Played.Count;
        }

        [Fact]
        public void MusicFadesInPopupsPlayTheirSoundsARepeatInTheSameFrameIsDroppedAndMuteSilences()
        {
            string played = Device.Run<string>((Func<string, string, string>)Sounds, server.BaseUrl, dataPath);
            Assert.Matches("^theme 0.8, ui_popup_show ui_popup_hide, ui_coin_counter dots_collision_[12], 0$", played);
        }
    }
}
