/*
 * Plays the game through GameRun, which boots the host on a fresh data folder, types commands such
 * as waits, taps and cell turns, and records each printed line. Each test then checks those lines,
 * the "texts" listing or SaveManager's state. Tests that need the menu at once start from
 * GameRun.AtMenu, which can also feed remote config values such as ad_frequency. The others wait 3
 * seconds so the first start can open its level. Disposing a run fails the test if the engine
 * counted any error.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The end of a level: dialogs, saved progress, the next level and chapter, ads and analytics.
    /// </summary>
    public class ProgressTests
    {
        [Fact]
        public void WinDialogNamesTheLevelAndShowsItsStarsOneByOneWithTheirSounds()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                run.Solve("0_0");
                var texts = run.Shows("texts");
                // The prefix "GameOverDialog/Title: " is 22 characters long (14 for the dialog
                // name, a slash, 5 for Title, a colon and a space), so Substring(22) leaves only
                // the title text.
                string title = texts.Single(l => l.StartsWith("GameOverDialog/Title: ")).Substring(22);
                // The title is not fixed: it must match one of the seven localized texts GameWin0
                // to GameWin6.
                Assert.Contains(title, Enumerable.Range(0, 7).Select(i => SmartLocalization.LanguageManager.Instance.GetTextValue("GameWin" + i)));
                Assert.Contains("GameOverDialog/ChapterAndLevel: I - Level 1", texts);
                Assert.Contains("Star 3: shown", texts);
                // IndexOf gives -1 for a line that was never printed. For the check to pass, both
                // star sounds must appear after the dialog's show animation, and star 2 must come
                // after star 1.
                int first = run.Lines.IndexOf("sound: star 1"), second = run.Lines.IndexOf("sound: star 2");
                Assert.True(first > run.Lines.IndexOf("animation: show on GameOverDialog") && second > first);
                Assert.True(run.Printed("analytics: Level_complete level_name=level: 0, chapter: 0"));
            }
        }

        [Fact]
        public void ProgressOpensTheNextLevelsThenTheNextChapterAndOutlivesANewStart()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                run.Solve("0_0");
                run.Do("tap Continue", "wait 5");
                run.Play("Level 1-2");
                run.Solve("0_1");
                run.Do("tap Continue", "wait 5");
                Assert.Contains("Level 1-3: 3 open", run.Shows("texts"));
                run.Play("Level 1-3");
                run.Solve("0_2");
                run.Do("tap Continue", "wait 5");
                // Replaying a chapter's last level once the next chapter is open adds no level.
                run.Do("tap Prev", "wait 2");
                run.Play("Level 1-3");
                run.Solve("0_2");
                run.Do("tap Continue", "wait 5");
                Assert.Equal(3, SaveManager.Instance.GetLevelDataByChapter(0).LevelsState.Count);

                // A new start on the same data folder, so whatever the menu shows next was read
                // back from saved progress.
                run.Start();
                run.Do("wait 2");
                var menu = run.Shows("texts");
                Assert.Contains("Level 1-2: 2 passed, 2 stars", menu);
                Assert.Contains("Level 1-3: 3 passed, 3 stars", menu);
                Assert.Contains("Level 2-1: 1 open", menu);
                // Chapter II has opened only its first level. The menu opens on that chapter, as
                // its selected indicator shows.
                Assert.Contains("Level 2-2: 2 locked (off)", menu);
                Assert.Contains("Indicator 2/Selected: II (x 0.0)", menu);

                // The first delete finds saves and returns true; the second finds none and returns
                // false. With no saves left, the next start ends in LevelScene instead of the
                // menu.
                Assert.True(SaveManager.Instance.DeleteAllSaves());
                Assert.False(SaveManager.Instance.DeleteAllSaves());
                run.Start();
                run.Do("wait 3");
                Assert.Equal("scene loaded: LevelScene", run.Lines.Last(l => l.StartsWith("scene loaded")));
            }
        }

        [Fact]
        public void ReplayingAnEarlierLevelKeepsItsNewGradeAndOpensNothingMore()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                run.Solve("0_0");
                run.Do("tap Continue", "wait 5");
                run.Play("Level 1-1");
                // Waiting 25 seconds without turning a piece ends the run unsolved; the banner
                // test sees Level_lose at this point. The stored 3 stars stay.
                run.Do("wait 25", "tap Continue", "wait 5");
                Assert.Contains("Level 1-1: 1 passed, 3 stars", run.Shows("texts"));
                run.Play("Level 1-1");
                // Solving only after 12 seconds earns 2 stars, and the menu then shows 2, not the
                // earlier 3, so the latest grade replaces the old one. Level 1-3 stays locked.
                run.Do("wait 12");
                run.Solve("0_0");
                run.Do("tap Continue", "wait 5");
                var menu = run.Shows("texts");
                Assert.Contains("Level 1-1: 1 passed, 2 stars", menu);
                Assert.Contains("Level 1-2: 2 open", menu);
                Assert.Contains("Level 1-3: 3 locked (off)", menu);
            }
        }

        [Fact]
        public void BannerComesWithEachLevelAndAnInterstitialWithEverySecondEnd()
        {
            // With ad_frequency set to 100, the main ad unit ids appear; the next test sets 0 and
            // gets the alternate ones.
            using (GameRun run = GameRun.AtMenu("{\"ad_frequency\": 100}"))
            {
                run.Play("Level 1-1");
                Assert.Equal(1, run.Lines.Count(l => l == "ad: banner YOUR_BANNER_AD_UNIT_ID shown at the bottom"));
                run.Do("wait 25");
                Assert.True(run.Printed("analytics: Level_lose level_name=level: 0, chapter: 0"));
                // The first end, a loss, shows no interstitial; the second end, the win after
                // Restart, shows exactly one.
                Assert.False(run.Printed("ad: interstitial"));
                run.Do("tap Restart", "wait 5");
                run.Solve("0_0");
                Assert.Equal(1, run.Lines.Count(l => l == "ad: interstitial YOUR_INTERSTITIAL_AD_UNIT_ID shown"));
                run.Do("tap Back", "wait 5");
                run.Play("Level 1-2");
                // A second level start brings a second banner, one for each level played.
                Assert.Equal(2, run.Lines.Count(l => l.StartsWith("ad: banner")));
            }
        }

        [Fact]
        public void AlternateAdUnitsHaveNoBannerAndAPurchaseStopsInterstitials()
        {
            using (GameRun run = GameRun.AtMenu("{\"ad_frequency\": 0}"))
            {
                run.Play("Level 1-1");
                // Two ends, each after 25 seconds, give one interstitial from the alternate unit
                // and no banner at all.
                run.Do("wait 25", "tap Restart", "wait 5", "wait 25");
                Assert.True(run.Printed("ad: interstitial YOUR_ALTERNATE_INTERSTITIAL_AD_UNIT_ID shown"));
                Assert.False(run.Printed("ad: banner"));

                // After the unlock type becomes Purchase, two more ends follow (ends 3 and 4), yet
                // the interstitial count stays at one.
                SaveManager.Instance.unlockType = UnlockType.Purchase;
                run.Do("tap Restart", "wait 5", "wait 25", "tap Restart", "wait 5", "wait 25");
                Assert.Equal(1, run.Lines.Count(l => l.StartsWith("ad: interstitial")));
            }
        }

        [Fact]
        public void QuittingIsReportedWithTheLevelInPlay()
        {
            using (GameRun run = GameRun.AtMenu())
            {
                run.Play("Level 1-1");
                UnityEngine.Engine.Quit();
                // The quit event is the second-to-last printed line and still names level 0,
                // chapter 0, the level in play.
                Assert.Equal("analytics: App quit level_name=level: 0, chapter: 0", run.Lines[run.Lines.Count - 2]);
            }
        }
    }
}
