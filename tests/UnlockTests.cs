/*
 * Checks the unlock row at the menu, purchases and restores through BillingService, and the free
 * ways to open every chapter. BillingService is set up before the action it governs: its catalogue
 * and currency before the store answers, and TakePayments before the purchase tap. Results are
 * read from SaveManager's unlockType and from ChapterFourOpen.
 */
using System.Linq;
using Billing;
using Stores;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Unlocking the chapters past the third: the unlock row, the store, restore, and the free ways.
    /// </summary>
    public class UnlockTests
    {
        /// <summary>
        /// Returns true when the menu texts list level 4-1 at all. That level is still shown locked
        /// and off, so only its presence tells that chapter four is open.
        /// </summary>
        private static bool ChapterFourOpen(GameRun run)
        {
            return run.Shows("texts").Contains("Level 4-1: 1 locked (off)");
        }

        [Fact]
        public void NoAdsButtonShowsAndHidesTheUnlockRowAndTheStoreDeclinesAndRestoresNothing()
        {
            using (GameRun run = GameRun.AtMenu())
            {
                run.Do("tap NoAds", "wait 2");
                var shown = run.Shows("texts");
                Assert.Contains(shown, l => l.StartsWith("UnlockButtons/Description: Unlock every chapter"));
                // Each price is the second space-separated word of its label, so
                // "Unlock(Clone)/Price: 0.99" yields 0.99. The four prices must appear in this
                // order.
                Assert.Equal(new[] { "0.99", "1.99", "2.99", "4.99" }, shown.Where(l => l.StartsWith("Unlock(Clone)/Price")).Select(l => l.Split(' ')[1]));

                // Without TakePayments the store declines the purchase and restore finds nothing,
                // so the unlock type stays None.
                run.Do("tap Unlock(Clone)", "wait 1", "tap Restore", "wait 4");
                Assert.True(run.Printed("store: purchase of unlock_chapters_1 declined"));
                Assert.True(run.Printed("store: restore found nothing"));
                Assert.Equal(UnlockType.None, SaveManager.Instance.unlockType);
                Assert.False(ChapterFourOpen(run));

                run.Do("tap NoAds", "wait 2");
                Assert.DoesNotContain(run.Shows("texts"), l => l.StartsWith("Unlock(Clone)"));
                Assert.Equal(2, run.Lines.Count(l => l == "analytics: Buttons No_ads_click=-"));

                // A button hidden and then shown again comes back in full.
                Buttons.NoAdsButton noAds = Host.Commands.Find("NoAds").GetComponent<Buttons.NoAdsButton>();
                // OnGameStart hides the button and OnGameOver shows it again. After both, its
                // renderer alpha must be back at 1.
                noAds.OnGameStart();
                run.Do("wait 3");
                noAds.OnGameOver();
                run.Do("wait 3");
                Assert.Equal(1, noAds.normalRenderer.color.a);
            }
        }

        [Fact]
        public void UnlockRowShowsTheStorePricesOnceTheStoreHasAnswered()
        {
            using (GameRun run = new GameRun())
            {
                // Prices are set before the first wait, so the store answers with them: the third
                // product shows 3.49 followed by the currency.
                for (int i = 1; i <= 4; i++)
                    BillingService.Catalogue["unlock_chapters_" + i] = i + ".49";
                BillingService.Currency = "EUR";
                PlayerPrefs.SetInt(Tags.FIRST_START, 0);
                run.Do("wait 2", "tap NoAds", "wait 2");
                Assert.Contains(run.Shows("texts"), l => l.StartsWith("Unlock(Clone)/Price: 3.49 EUR"));
            }
        }

        [Fact]
        public void PaidPurchaseOpensEveryChapterForGoodRemovesTheBannerAndIsRestoredLater()
        {
            // The JSON string is handed to AtMenu as configuration. A level is played and left
            // before buying, and the paid purchase must then also remove the banner.
            using (GameRun run = GameRun.AtMenu("{\"ad_frequency\": 100}"))
            {
                run.Play("Level 1-1");
                run.Do("tap Back", "wait 5");
                BillingService.TakePayments();
                run.Do("tap NoAds", "wait 2", "tap Unlock(Clone)", "wait 4");
                Assert.True(run.Printed("store: purchase of unlock_chapters_1 paid"));
                Assert.True(run.Printed("ad: banner removed"));
                Assert.Equal(UnlockType.Purchase, SaveManager.Instance.unlockType);
                Assert.True(ChapterFourOpen(run));

                run.Start();
                run.Do("wait 2");
                Assert.True(ChapterFourOpen(run));

                // Once every save is deleted and the game started again, chapter four stays closed
                // until Restore brings the purchase back.
                SaveManager.Instance.DeleteAllSaves();
                run.Start();
                PlayerPrefs.SetInt(Tags.FIRST_START, 0);
                run.Do("wait 2");
                Assert.False(ChapterFourOpen(run));
                run.Do("tap Restore", "wait 4");
                Assert.True(run.Printed("store: restored unlock_chapters_1"));
                Assert.True(ChapterFourOpen(run));
            }
        }

        [Fact]
        public void FreeButtonMiMarketReleaseAndTripleTapOpenEveryChapter()
        {
            using (GameRun run = new GameRun())
            {
                PlayerPrefs.SetInt(Tags.FIRST_START, 0);
                // The test steps time by 0.017 seconds until UnlockButtons exists, so
                // unlockForFree is set before the NoAds tap builds the row.
                while (Object.FindObjectOfType<UnlockButtons>() == null)
                    run.Do("wait 0.017");
                Object.FindObjectOfType<UnlockButtons>().unlockForFree = true;
                run.Do("tap NoAds", "wait 2");
                // With unlockForFree set, the last purchase button is the free one, priced 0.
                // Tapping it records the Advertises unlock type.
                UnlockPurchaseButton free = Object.FindObjectsOfType<UnlockPurchaseButton>().Last();
                Assert.Contains(run.Shows("texts"), l => l.StartsWith("Unlock(Clone)/Price: 0 "));
                Engine.Tap(free.gameObject);
                run.Do("wait 4");
                Assert.Equal(UnlockType.Advertises, SaveManager.Instance.unlockType);
                Assert.Equal("OK", Host.Commands.Find("UnlockButtons/Description").GetComponent<TextMesh>().text);
                Assert.True(ChapterFourOpen(run));
            }
            using (GameRun run = new GameRun())
            {
                PlayerPrefs.SetInt(Tags.FIRST_START, 0);
                // Setting this store before the first wait unlocks every chapter on start, with no
                // tap.
                ReleaseManager.instance.store = AppStore.MiMarket;
                run.Do("wait 2");
                Assert.Equal(UnlockType.Advertises, SaveManager.Instance.unlockType);
                Assert.True(ChapterFourOpen(run));
            }
            using (GameRun run = GameRun.AtMenu())
            {
                // The BoxCollider lets taps hit the new object. Compose.Set hands the menu's
                // UnlockButtons to the unlockButtons field of UnlockForFree, and three taps then
                // unlock for free.
                GameObject secret = new GameObject("Secret", typeof(BoxCollider));
                Host.Compose.Set(secret.AddComponent<UnlockForFree>(), "unlockButtons", Object.FindObjectOfType<UnlockButtons>());
                run.Do("tap Secret", "tap Secret", "tap Secret", "wait 7");
                Assert.True(run.Printed("analytics: Purchases purchase_number=free"));
                Assert.True(ChapterFourOpen(run));
            }
        }
    }
}
