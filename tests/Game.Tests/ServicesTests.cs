using System;
using System.Linq;
using Gamemaster.Share;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class ServicesTests : GameFixture
    {
        /// <summary>
        /// Opens and closes settings the given number of times and returns the total count of
        /// interstitials shown so far, not only those from this call.
        /// </summary>
        static int SettingsOpened(int times)
        {
            for (int i = 0; i < times; i++)
            {
                Tap("settingsButton");
                Tap("closeButton");
            }
            return StandInAds.Shown.Count;
        }

        static string Interstitials(string url, string data)
        {
            StartGame(url, data, true);
            // Expected "0 2": one opening shows no ad, and three more openings bring the total to
            // two.
            string shown = SettingsOpened(1) + " " + SettingsOpened(3);
            // The forced interstitial takes the total to 3; once AdsActive is false, four more
            // openings leave it at 3.
            ApplicationManager.instance.AdsManager.ShowInterstitial(AdsManager.AD_TYPE.RESULT_POPUP, true);
            shown += " " + StandInAds.Shown.Count;
            DataBank.userModel.AdsActive = false;
            return shown + " " + SettingsOpened(4);
        }

        [Fact]
        public void InterstitialsShowEveryNthTimeTheirPlaceAsksForcedOnesAtOnceAndNoneWhenAdsAreOff()
        {
            Assert.Equal("0 2 3 3", Device.Run<string>((Func<string, string, string>)Interstitials, server.BaseUrl, dataPath));
        }

        static string RewardVideo(string url, string data)
        {
            StartGame(url, data, true);
            int rewards = 0;
            EventManager.StartListening(EventName.UI_DOUBLE_COINS_REWARD, () => rewards++);
            GameObject wait = ApplicationManager.instance.waitCanvas;
            // Right after the call, the expected "True True" shows the wait canvas up and an ad
            // active.
            ApplicationManager.instance.AdsManager.ShowVideo(null);
            string seen = wait.activeSelf + " " + ApplicationManager.instance.AdsManager.isAnyAdActive();
            Player.Run(0.5f);
            // After half a second the watched video has raised the reward event once and the wait
            // canvas is hidden.
            seen += " " + rewards + wait.activeSelf;
            // A skipped video must not raise the reward, so rewards stays at 1.
            StandInAds.NextResult = ShowResult.Skipped;
            ApplicationManager.instance.AdsManager.ShowVideo(null);
            Player.Run(0.5f);
            return seen + " " + rewards + wait.activeSelf;
        }

        [Fact]
        public void AWatchedRewardVideoRaisesTheDoubleCoinsRewardASkippedOneDoesNot()
        {
            Assert.Equal("True True 1False 1False", Device.Run<string>((Func<string, string, string>)RewardVideo, server.BaseUrl, dataPath));
        }

        /// <summary>
        /// Taps share on the menu screen and then on the world screen, then opens the share popup
        /// with recording available and taps its four buttons. It reopens the popup with recording
        /// unavailable.
        /// </summary>
        static string Share(string url, string data)
        {
            StartGame(url, data, true);
            bool hidden = GameObject.Find("shareButton") == null;
            Tap("playButton");
            Tap("shareButton");
            Tap("world0/playButton");
            Tap("shareButton");
            DataBank.userModel.IsVideoRecordingAvaliable = true;
            var popup = new ShowBasePopupCommand(PopupNames.SHARE_POPUP);
            popup.Execute();
            Player.Run(0.5f);
            Tap("shareVideoButton");
            Tap("shareImageButton");
            Tap("shareFacebookButton");
            Tap("shareTwitterButton");
            popup.Popup.Close();
            Player.Run(1f);
            DataBank.userModel.IsVideoRecordingAvaliable = false;
            popup.Execute();
            Player.Run(0.5f);
            // Expects five share entries, one for every tap except shareVideoButton, which instead
            // opens Everyplay's sharing modal once. With recording unavailable, the video button
            // is not interactable.
            return hidden + ", " + string.Join(", ", NativeShare.Shared.Select(s => s.app + " " + s.text + " " + s.url + " " + (s.imagePath != null)))
                + ", video " + Everyplay.SharingModalShown + GameObject.Find("shareVideoButton").GetComponent<Button>().interactable;
        }

        [Fact]
        public void TheMenuSharesFromTheWorldScreenAndTheSharePopupSharesImageVideoAndPosts()
        {
            Assert.Equal("True,  Can you join the dots? Come and play with me! https://example.com/share True,  Can you join the dots? Come and play with me! https://example.com/share False,"
                + "   https://example.com/share False,"
                + " facebook  https://facebook.example.com/linegame False, twitter  https://twitter.example.com/linegame False, video 1False",
                Device.Run<string>((Func<string, string, string>)Share, server.BaseUrl, dataPath));
        }

        /// <summary>
        /// Turns recording on in settings and starts lvl001, then checks recording, the username
        /// metadata and pausing. Everyplay paused from outside must stay paused when the recorder
        /// resumes, and recording must stop after the won level.
        /// </summary>
        static string Recording(string url, string data)
        {
            StartGame(url, data, true);
            Tap("settingsButton");
            Tap("videoRecordingToggleButton");
            Tap("closeButton");
            DataBank.userModel.UserName = "Ann";
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot1/playButton");
            string seen = Everyplay.IsRecording() + " " + Everyplay.Metadata["username"];
            VideoRecordingManager recorder = ApplicationManager.instance.VideoRecordingManager;
            recorder.PauseRecording(true);
            seen += " " + Everyplay.IsPaused();
            recorder.PauseRecording(false);
            seen += " " + Everyplay.IsPaused();
            Everyplay.PauseRecording();
            recorder.PauseRecording(false);
            seen += " " + Everyplay.IsPaused();
            Example.Program.Draw(new Vector2(-200, -800), new Vector2(200, -800));
            UnityEngine.StandIn.Physics.Contact(GameObject.Find("dot1"), GameObject.Find("dot2"));
            Player.Run(3f);
            return seen + ", after the level " + Everyplay.IsRecording();
        }

        [Fact]
        public void AChosenRecordingRecordsTheLevelAndResumesOnlyWhatItPausedItself()
        {
            Assert.Equal("True Ann True False True, after the level False", Device.Run<string>((Func<string, string, string>)Recording, server.BaseUrl, dataPath));
        }
    }
}
