/*
 * Drives the game's popup system end to end. Each static scenario starts the game against the
 * fixture's server and data path, acts through taps, key presses, queued calls and popups built in
 * code, advances the player's clock, and returns one string of what it saw. Each [Fact] runs its
 * scenario through Device.Run and compares that string with the expected one; some then also check
 * the server's stored state. The scenarios share ApplicationManager.instance, with its
 * PopupManager and CommunicationManager, and every scenario needs StartGame to run before anything
 * else.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garravel;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class PopupTests : GameFixture
    {
        /// <summary>
        /// Records five Popups() snapshots: after the first Escape, after "no", then after three
        /// more Escapes. The expected "QuitGamePopup,,QuitGamePopup,,QuitGamePopup" shows that
        /// Escape opens the quit popup when none is open and closes it when it is open.
        /// </summary>
        static string BackKey(string url, string data)
        {
            StartGame(url, data, true);
            var seen = new List<string>();
            // Each press also runs half a second of frames, so the popup's open or close has taken
            // effect before Popups() is read.
            Action press = () => { Input.PressKey(KeyCode.Escape); Player.Run(0.5f); seen.Add(Popups()); };
            press();
            Tap("noButton");
            // Taken without running frames, yet the expected entry is empty, so the "no" tap has
            // already closed the popup.
            seen.Add(Popups());
            press();
            press();
            press();
            Tap("yesButton");
            return string.Join(",", seen) + " quit " + Player.QuitRequested;
        }

        [Fact]
        public void TheBackKeyOpensTheQuitPopupWhoseYesEndsTheGame()
        {
            Assert.Equal("QuitGamePopup,,QuitGamePopup,,QuitGamePopup quit True",
                Device.Run<string>((Func<string, string, string>)BackKey, server.BaseUrl, dataPath));
        }

        /// <summary>
        /// loginElsewhere is server.LoginElsewhere, handed in as a parameter so the scenario can
        /// call the server when the other session should start.
        /// </summary>
        static string OtherSession(string url, string data, Action loginElsewhere)
        {
            StartGame(url, data, true);
            Player.Run(2f);   // the start-up's calls are answered
            // Coming after the start-up calls, the other login affects only the change-name call
            // queued next.
            loginElsewhere();
            string answer = null;
            var call = new CallChangeName("Bob");
            call.failed += result => answer = "failed";
            ApplicationManager.instance.CommunicationManager.AddToQueue(call);
            Player.Run(1f);
            // The cast throws unless the current popup is an ErrorPopup; the expected text shows
            // the multisession popup passes.
            var popup = (ErrorPopup)ApplicationManager.instance.PopupManager.CurrentPopup;
            return answer + " " + Popups() + ": " + popup.errorMessage.text;
        }

        [Fact]
        public void ACallAnsweredWithCodeZeroShowsTheMultisessionPopup()
        {
            Assert.Equal("failed MultisessionPopup: Your account is in use on another device. This session has ended.",
                Device.Run<string>((Func<string, string, Action, string>)OtherSession, server.BaseUrl, dataPath, (Action)server.LoginElsewhere));
            // The refused call must not have renamed the player on the server.
            Assert.NotEqual("Bob", server.Name);
        }

        /// <summary>
        /// Returns the callbacks that fired in order. The expected string has no "name failed" and
        /// no "late failed", so change-name succeeds, the reward succeeds with an empty response,
        /// and only the offline call fails.
        /// </summary>
        static string Calls(string url, string data)
        {
            StartGame(url, data, true);
            string answers = "";
            var changeName = new CallChangeName("Bob");
            changeName.failed += result => answers += "name failed ";
            var rewardVideo = new CallRewardVideo(5);
            rewardVideo.successful += result => answers += "reward " + result;
            ApplicationManager.instance.CommunicationManager.AddToQueue(changeName);
            ApplicationManager.instance.CommunicationManager.AddToQueue(rewardVideo);
            Player.Run(1f);
            // offline a call fails at once; a call still waiting for its answer when that call's
            // timeout would have ended is answered
            Player.Online = false;
            var offline = new CallRewardVideo(5);
            offline.failed += result => answers += ", offline failed";
            ApplicationManager.instance.CommunicationManager.AddToQueue(offline);
            // The deadline is five seconds from the moment the offline call was queued.
            float timeOut = Time.time + 5f;
            Player.Online = true;
            // Stops on the last frame before the deadline, with 1e-6f of slack for float rounding;
            // six seconds is the cap if the condition never holds.
            Player.RunUntil(() => Time.time + Time.deltaTime >= timeOut - 1e-6f, 6f);
            // Queued just before that deadline; the expected result requires this call to be
            // answered, not failed.
            var late = new CallRewardVideo(5);
            late.failed += result => answers += ", late failed";
            ApplicationManager.instance.CommunicationManager.AddToQueue(late);
            Player.Run(1f);
            return answers;
        }

        [Fact]
        public void ChangeNameAndRewardVideoReachTheServer()
        {
            Assert.Equal("reward {\"response\":{}}, offline failed", Device.Run<string>((Func<string, string, string>)Calls, server.BaseUrl, dataPath));
            Assert.Equal("Bob", server.Name);
            // The server's coin total after the reward call.
            Assert.Equal(110, server.Coins);
        }

        /// <summary>
        /// Returns three parts: Popups() while first is open and two more wait, the order in which
        /// onShowed fired, and Popups() after first and then second are closed.
        /// </summary>
        static string Queue(string url, string data)
        {
            StartGame(url, data, true);
            var shown = new List<string>();
            // Builds a popup on a new GameObject with the given name and logs its name when it is
            // shown.
            Func<string, Popup> show = name =>
            {
                var popup = new GameObject(name).AddComponent<Popup>();
                popup.onShowed += p => shown.Add(p.name);
                popup.Show(ApplicationManager.instance.PopupManager);
                return popup;
            };
            Popup first = show("first");
            Player.Run(0.5f);
            show("second");
            show("third");
            Player.Run(0.5f);
            // Expected "first second third": popups still waiting in the queue are counted too.
            string queued = Popups();
            first.Close();
            Player.Run(1f);
            // By this point second has taken first's place, so this closes second and lets third
            // show.
            ApplicationManager.instance.PopupManager.CurrentPopup.Close();
            Player.Run(1f);
            return queued + " / " + string.Join(" ", shown) + " / " + Popups();
        }

        [Fact]
        public void PopupsShowOneAtATimeInTheOrderTheyCame()
        {
            Assert.Equal("first second third / first second third / third",
                Device.Run<string>((Func<string, string, string>)Queue, server.BaseUrl, dataPath));
        }

        /// <summary>A popup that stays open when its parent closes.</summary>
        public class DetachingPopup : Popup
        {
            /// <summary>
            /// Returns true, so closing the parent leaves this popup open.
            /// </summary>
            public override bool DeatachOnParentClose
            {
                get { return true; }
            }
        }

        /// <summary>
        /// Opens a parent with a detaching child and a plain child, closes the parent, then tests
        /// CloseAllPopups(true) on a child of the remaining popup and on a popup that is still
        /// moving in. It counts only exceptions logged after the first close-all.
        /// </summary>
        static string Closing(string url, string data)
        {
            StartGame(url, data, true);
            PopupManager manager = ApplicationManager.instance.PopupManager;
            // Each popup shown gets one second of frames before the next step.
            Func<string, Type, Popup, Popup> show = (name, type, parent) =>
            {
                var popup = (Popup)new GameObject(name).AddComponent(type);
                popup.Show(manager, parent);
                Player.Run(1f);
                return popup;
            };
            Popup first = show("parent", typeof(Popup), null);
            show("detaching", typeof(DetachingPopup), first);
            show("child", typeof(Popup), first);
            string seen = Popups();
            first.Close();
            Player.Run(1f);
            seen += " / " + Popups();
            // Parents the new child to the detaching popup, which is now the current one.
            show("child", typeof(Popup), manager.CurrentPopup);
            manager.CloseAllPopups(true);
            seen += " / " + Popups() + ",";
            // The number of exceptions logged so far, so the final count holds only those raised
            // from here on.
            int errors = Player.Log.Count(line => line.StartsWith("Exception"));
            // Adds a RectTransform because the wait below reads anchoredPosition.
            var last = new GameObject("moving in", typeof(RectTransform)).AddComponent<Popup>();
            last.Show(manager);
            // the entrance has moved the popup in, the manager finishes it a few frames later
            Player.RunUntil(() => ((RectTransform)last.transform).anchoredPosition.y == 0, 1f);
            // Closes everything while the manager has yet to finish this popup's entrance; the
            // expected empty list and "0 errors" show it closes without throwing.
            manager.CloseAllPopups(true);
            Player.Run(2f);
            return seen + Popups() + " " + (Player.Log.Count(line => line.StartsWith("Exception")) - errors) + " errors";
        }

        [Fact]
        public void ClosingAParentLeavesItsDetachingChildOpenAndClosingAllAtOnceClosesChildrenAndPopupsMovingIn()
        {
            Assert.Equal("parent detaching child / detaching / , 0 errors",
                Device.Run<string>((Func<string, string, string>)Closing, server.BaseUrl, dataPath));
        }

        /// <summary>
        /// Reads the error popup's message, closes it with OnEscapeButton, reads the info popup's
        /// text and the open popups, closes that with its close button, then checks a TPopup at 3.8
        /// and 4.3 seconds.
        /// </summary>
        static string Texts(string url, string data)
        {
            StartGame(url, data, true);
            var error = new ShowBasePopupCommand(PopupNames.ERROR_POPUP, "no way");
            error.Execute();
            Player.Run(0.5f);
            string texts = ((ErrorPopup)error.Popup).errorMessage.text;
            error.Popup.OnEscapeButton();
            Player.Run(0.5f);
            var info = new ShowBasePopupCommand(PopupNames.INFO_POPUP, new PopupData<string>("note"));
            info.Execute();
            Player.Run(0.5f);
            texts += " " + ((InfoPopup)info.Popup).infoText.text + " " + Popups();
            Tap("closeButton");
            var timed = new GameObject("timed").AddComponent<TPopup>();
            timed.Show(ApplicationManager.instance.PopupManager);
            // At 3.8 s the timed popup must still be open; after the next half second, at 4.3 s,
            // it must have closed itself.
            Player.Run(3.8f);
            texts += " " + Popups();
            Player.Run(0.5f);
            // Expected "FalseFalse": both commands report their popups as closed.
            return texts + "," + Popups() + "," + error.IsOpened + info.IsOpened;
        }

        [Fact]
        public void ErrorAndInfoPopupsShowTheirTextAndATimedPopupClosesItselfAfterFourSeconds()
        {
            Assert.Equal("no way note InfoPopup timed,,FalseFalse", Device.Run<string>((Func<string, string, string>)Texts, server.BaseUrl, dataPath));
        }
    }
}
