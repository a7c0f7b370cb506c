/*
 * Drives the game on the device player through shop scenarios. Each static scenario method starts
 * the game against the fixture's server and data path, then taps and swipes through the pen list
 * and returns a string or count of what it saw. Each [Fact] runs its scenario through Device.Run
 * and compares the result, then checks the coins, active pen and owned pens that the server
 * recorded. Slots, OpenPens and Text are the shared helpers for reading slot states, scrolling the
 * list and reading labels.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

namespace Game.Tests
{
    public class ShopTests : GameFixture
    {
        /// <summary>
        /// Gives each PenSlot in the scene as typeId:status, joined by spaces. The expected strings
        /// rely on the scene returning them in order pen01 to pen04.
        /// </summary>
        static string Slots()
        {
            return string.Join(" ", UnityEngine.Object.FindObjectsOfType<PenSlot>().Select(s => s.penDescription.typeId + ":" + s.penStatus));
        }

        /// <summary>
        /// Swipes the list left by 300 units per pen. For example, swipes 2 sends "-600", which
        /// moves the view from pen01 to pen03.
        /// </summary>
        static void OpenPens(int swipes)
        {
            Tap("penSelectorButton");
            Player.Run(1f);
            if (swipes > 0)
            {
                Program.Do(new[] { "swipe", "list", (-300 * swipes).ToString() });
            }
        }

        /// <summary>
        /// Returns "-" when no object has that name, so a missing label shows up in the result
        /// instead of throwing.
        /// </summary>
        static string Text(string name)
        {
            GameObject g = GameObject.Find(name);
            return g == null ? "-" : g.GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>
        /// Wins two levels and exits to the menu, then builds the result in stages separated by ",
        /// ". The stages are the initial slots, the locked pen's label, the offline error, the
        /// slots after buying and after using pens, and finally the drawn line in the next level.
        /// </summary>
        static string Pens(string url, string data)
        {
            StartGame(url, data, true);
            Tap("playButton");
            Tap("world0/playButton");
            Tap("slot1/playButton");
            ResultTests.Win();
            Tap("nextButton");
            ResultTests.Win();
            Tap("nextButton");
            Tap("exitButton");
            OpenPens(0);
            string states = Slots() + ", " + Text("infoLabel");
            // From offset 0, -900 lands on pen04. Only interactable slots are listed, and the
            // expected result names pen04 there.
            Program.Do(new[] { "swipe", "list", "-900" });
            states += ", " + Text("infoLabel") + " " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<PenSlot>()
                .Where(s => s.GetComponent<CanvasGroup>().interactable).Select(s => s.penDescription.typeId));
            // -900 + 600 gives -300, which is pen02, the pen bought in both the offline and the
            // online attempt.
            Program.Do(new[] { "swipe", "list", "600" });
            // Going offline makes buyBySoft show ErrorPopup. The network comes back only after
            // that popup is closed.
            Player.Online = false;
            Tap("buyBySoft");
            Player.Run(1f);
            states += ", " + ApplicationManager.instance.PopupManager.CurrentPopup.name + " " + Text("errorMessage");
            Tap("ErrorPopup(Clone)/closeButton");
            Player.Run(1f);
            Player.Online = true;
            // the list moves on to the next pen before the server's answer
            Program.Tap("buyBySoft");
            Program.Do(new[] { "swipe", "list", "-300" });
            states += ", " + Slots() + " " + Bank.getActualCurrency() + " " + DataBank.userModel.ActivePen + " " + Bank.getResourceItemsByBehaviour("Collectible").Count;
            // The offset goes from -600 to 0, which is pen01. Using it turns pen01 back to CURRENT
            // and pen02 to UNLOCK.
            Program.Do(new[] { "swipe", "list", "600" });
            Tap("useButton");
            Player.Run(1f);
            states += ", " + Slots() + " " + DataBank.userModel.ActivePen;
            // Back to pen02 and use it, so the next level is drawn with pen02's line and the
            // server ends with pen02 active.
            Program.Do(new[] { "swipe", "list", "-300" });
            Tap("useButton");
            Player.Run(1f);
            Tap("closeButton");
            Tap("slot1/playButton");
            Program.Draw(new Vector2(-200, -800), new Vector2(200, -800));
            // The drawn stroke is the only line renderer that carries colliders. Its circle radius
            // and texture name reflect the active pen: 16 and line_02 here.
            var line = UnityEngine.Object.FindObjectsOfType<FastLineRendererController>().Single(l => l.GetComponents<Collider2D>().Length > 0);
            return states + ", drawn " + line.GetComponents<CircleCollider2D>().First().radius + " " + line.fastLineRenderer.LineTexture.name;
        }

        [Fact]
        public void ThePenListShowsEachPensStateOfflineBuyingShowsAnErrorABoughtPenIsUsedAndTheNextLevelDrawsWithIt()
        {
            Assert.Equal("pen01:CURRENT pen02:BUY pen03:BUY pen04:LOCK, You are using this pen., Finish 3 levels to unlock this pen. pen04,"
                + " ErrorPopup(Clone) No connection. Please check your internet connection and try again.,"
                + " pen01:UNLOCK pen02:CURRENT pen03:BUY pen04:LOCK 0 pen02 1, pen01:CURRENT pen02:UNLOCK pen03:BUY pen04:LOCK pen01, drawn 16 line_02",
                Device.Run<string>((Func<string, string, string>)Pens, server.BaseUrl, dataPath));
            // The failed offline attempt left no trace on the server. The online soft buy left 0
            // coins and both pens owned.
            Assert.Equal(0, server.Coins);
            Assert.Equal("pen02", server.ActivePen);
            Assert.Equal(new[] { "pen01", "pen02" }, server.OwnedPens.OrderBy(p => p));
        }

        /// <summary>
        /// Buys the second pen with soft currency on a fresh profile and records the popup that
        /// appears. It then taps the video reward and waits 3 seconds. The expected 105 is the
        /// fresh 100 coins plus 5.
        /// </summary>
        static string Short(string url, string data)
        {
            StartGame(url, data, true);
            OpenPens(1);
            Tap("buyBySoft");
            Player.Run(1f);
            string shown = ApplicationManager.instance.PopupManager.CurrentPopup.name;
            Tap("doubleCoinsButton");
            Player.Run(3f);
            return shown + " " + Bank.getActualCurrency();
        }

        [Fact]
        public void ANewPlayersCoinsAreTooFewForTheCrayonTheNotEnoughPopupGivesCoinsForAVideo()
        {
            Assert.Equal("NotEnoughPopup(Clone) 105",
                Device.Run<string>((Func<string, string, string>)Short, server.BaseUrl, dataPath));
        }

        /// <summary>
        /// buyByHard is tapped without waiting. When dropNetwork is set, the connection is already
        /// gone during the 2-second run in which the store answers.
        /// </summary>
        static string Money(string url, string data, bool pay, bool dropNetwork)
        {
            StartGame(url, data, true);
            OpenPens(2);
            StandInStore.PayNextPurchase = pay;
            Program.Tap("buyByHard");
            if (dropNetwork) Player.Online = false;
            Player.Run(2f);
            return Bank.getResourceCountByTypeId("pen03") + " " + DataBank.userModel.ActivePen;
        }

        /// <summary>
        /// All calls use the same dataPath, so a second call in one test sees the saved state left
        /// by the first.
        /// </summary>
        string BuyPen3(bool pay, bool dropNetwork = false)
        {
            return Device.Run<string>((Func<string, string, bool, bool, string>)Money, server.BaseUrl, dataPath, pay, dropNetwork);
        }

        [Fact]
        public void TheUnpaidStoreGrantsNothingAPaidPurchaseIsRewardedAndEquipped()
        {
            // An unpaid purchase leaves 0 of pen03 both locally and on the server. A paid one
            // grants the pen, equips it and registers it with the server.
            Assert.Equal("0 pen01", BuyPen3(false));
            Assert.DoesNotContain("pen03", server.OwnedPens);
            Assert.Equal("1 pen03", BuyPen3(true));
            Assert.Contains("pen03", server.OwnedPens);
            Assert.Equal("pen03", server.ActivePen);
        }

        /// <summary>
        /// A plain online start followed by 2 seconds of play, long enough for any pending purchase
        /// to be sent again.
        /// </summary>
        static int Restart(string url, string data)
        {
            StartGame(url, data, true);
            Player.Run(2f);
            return Bank.getResourceCountByTypeId("pen03");
        }

        [Fact]
        public void APaymentThatCannotReachTheServerIsSentAgainOnTheNextStart()
        {
            // Paid while offline: no pen is granted locally and the server has no record. The
            // restart then yields 1 pen03 and the server lists it.
            Assert.Equal("0 pen01", BuyPen3(true, true));
            Assert.DoesNotContain("pen03", server.OwnedPens);
            Assert.Equal(1, Device.Run<int>((Func<string, string, int>)Restart, server.BaseUrl, dataPath));
            Assert.Contains("pen03", server.OwnedPens);
        }

        static string Codes(string url, string data)
        {
            StartGame(url, data, true);
            // Reads the integer code that CanPurchaseItem returns for a type id, an amount and
            // whether real money is used.
            Func<string, int, bool, int> code = (typeId, amount, real) => Bank.CanPurchaseItem(Bank.GetResourceDescriptionByTypeId(typeId), amount, real);
            string codes = code("Sc", 1, false) + " " + code("pen04", 1, false) + " " + code("pen02", 1, true);
            // pen04's code changes from 4 to 0 only after an offline win is queued on top of
            // finish = 2. Asking for two pens gives 3 instead.
            DataBank.userModel.CurrentStats.finish = 2;
            var won = new OfflineModel { levelName = "lvl001", result = GameManager.RESULT_WON };
            ApplicationManager.instance.OfflineManager.AddLevel(won);
            return codes + " " + code("pen04", 1, false) + " " + code("pen04", 2, false);
        }

        [Fact]
        public void PurchaseCodesFollowUnlockRequirementsWithOfflineFinishesTheStoreAndCostTimesAmount()
        {
            Assert.Equal("1 4 6 0 3", Device.Run<string>((Func<string, string, string>)Codes, server.BaseUrl, dataPath));
        }
    }
}
