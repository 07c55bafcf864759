using System.Linq;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartPlaysTheTutorialLevelUnderClouds()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                Assert.True(run.Printed("scene loaded: LevelScene"));
                Assert.False(run.Printed("scene loaded: Menu"));
                Assert.Contains(run.Shows("board"), row => row.Contains("IN~"));
            }
        }
    }
}
