/*
 * Runs the game from a first start or from the menu and checks the scene order, the menu texts,
 * moving between the menu and levels, the music switch, the rate button and the idle frame rate. A
 * plain GameRun begins as a first start, GameRun.AtMenu begins at the menu, and run.Start starts
 * the game again within the same run. Asserts read the printed line log, its order and its last
 * line, and the texts shown in the scene.
 */
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starting the game, the menu, playing and leaving a level, sound, rating, the frame rate.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartPlaysTheTutorialUnderCloudsAndLaterStartsOpenTheMenu()
        {
            using (GameRun run = new GameRun())
            {
                int skyClears = 0;
                run.Do("wait 0.05");
                // The handler is attached after a short first wait and before the longer one. The
                // count must reach exactly one while the tutorial loads.
                CloudsParticles.Instance.SkyBecomeClear += () => skyClears++;
                run.Do("wait 3");
                // The clouds must be printed before the level scene loads, and the menu must never
                // load during a first start.
                Assert.True(run.Lines.IndexOf("particles: Clouds") < run.Lines.IndexOf("scene loaded: LevelScene"));
                Assert.False(run.Printed("scene loaded: Menu"));
                Assert.Equal(1, skyClears);
                var board = run.Shows("board");
                // The board dump is passed as the failure message, so a miss shows every row.
                Assert.True(board.Any(row => row.EndsWith("S180*   IN~v")), string.Join("\n", board));

                run.Start();
                run.Do("wait 2");
                Assert.Equal("scene loaded: Menu", run.Lines.Last());
            }
        }

        [Fact]
        public void MenuShowsLevelStatesLockedChaptersArrowsAndIndicators()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                run.Solve("0_0");
                run.Do("tap Continue", "wait 5");
                var menu = run.Shows("texts");
                // Solving level 1-1 and tapping Continue leaves 1-1 passed with three stars, opens
                // 1-2 and keeps 1-3 locked. The previous arrow is off on the first chapter, and no
                // chapter-four level is listed.
                Assert.Contains("Level 1-1: 1 passed, 3 stars", menu);
                Assert.Contains("Level 1-2: 2 open", menu);
                Assert.Contains("Level 1-3: 3 locked (off)", menu);
                Assert.Contains("Prev: arrow (off)", menu);
                Assert.Contains("Indicator 1/Selected: I (x 0.0)", menu);
                Assert.DoesNotContain(menu, line => line.StartsWith("Level 4-"));

                run.Do("tap Next", "wait 1.5", "tap Next", "wait 1.5", "tap Next", "wait 1.5", "tap Next", "wait 1.5");
                menu = run.Shows("texts");
                Assert.Contains("Next: arrow (off)", menu);
                Assert.Contains("Indicator 4/Selected: IV (x 0.0)", menu);
            }
        }

        [Fact]
        public void MenuOpenedOnALaterChapterCentresItsIndicator()
        {
            using (GameRun run = new GameRun())
            {
                UnityEngine.PlayerPrefs.SetInt(Tags.FIRST_START, 0);
                // Both prefs are set before the first wait so the start reads them. Chapter 1
                // selects the second indicator, II.
                UnityEngine.PlayerPrefs.SetInt("chapter", 1);
                run.Do("wait 2");
                Assert.Contains("Indicator 2/Selected: II (x 0.0)", run.Shows("texts"));
            }
        }

        [Fact]
        public void LevelButtonLoadsItsBoardAndBackAndEscapeLeaveIt()
        {
            using (GameRun run = GameRun.AtMenu())
            {
                run.Play("Level 1-1");
                // Analytics numbers levels and chapters from zero: Level 1-1 is level 0 of chapter
                // 0.
                Assert.True(run.Printed("analytics: Buttons click_level_start=level: 0, chapter: 0"));
                Assert.NotNull(Host.Commands.Find("level_0_0(Clone)"));
                run.Do("tap Back", "wait 4");
                // AtMenu loads the menu once and Back loads it again. Continue and escape later
                // bring the count to four.
                Assert.Equal(2, run.Lines.Count(l => l == "scene loaded: Menu"));

                run.Play("Level 1-1");
                run.Solve("0_0");
                run.Do("tap Continue", "wait 5");
                run.Play("Level 1-2");
                var board = run.Shows("board");
                Assert.Equal("z= 3 |      .      .      .      .    OUT      .", board[1]);
                Assert.Null(Host.Commands.Find("level_0_0(Clone)"));
                run.Do("key escape", "wait 4");
                Assert.Equal(4, run.Lines.Count(l => l == "scene loaded: Menu"));
                // Escape at the menu asks the engine to quit.
                run.Do("key escape");
                Assert.True(UnityEngine.Engine.QuitRequested);
            }
        }

        [Fact]
        public void SoundSwitchIsKeptAcrossStarts()
        {
            using (GameRun run = GameRun.AtMenu())
            {
                Assert.True(run.Printed("sound: main (loop)"));
                run.Do("tap Music");
                Assert.Contains("Music: sound off", run.Shows("texts"));

                run.Start();
                run.Do("wait 2");
                Assert.Contains("Music: sound off", run.Shows("texts"));
                // With the switch kept off, the second start plays no music. Switching it back on
                // starts the loop a second time.
                Assert.Equal(1, run.Lines.Count(l => l == "sound: main (loop)"));
                run.Do("tap Music");
                Assert.Equal(2, run.Lines.Count(l => l == "sound: main (loop)"));
            }
        }

        [Fact]
        public void RateOpensTheStoreLinkAndIdleLowersTheFrameRateUntilATap()
        {
            using (GameRun run = GameRun.AtMenu())
            {
                run.Do("wait 3");
                // Three idle seconds at the menu drop the frame rate to 30. The Rate tap opens the
                // store page and restores 60.
                Assert.Equal("frame rate: 30", run.Lines.Last());
                run.Do("tap Rate");
                Assert.True(run.Printed("open url: market://details?id=com.example.aqueducts"));
                Assert.Equal("frame rate: 60", run.Lines.Last(l => l.StartsWith("frame rate")));
            }
        }
    }
}
