/*
 * Plays boards from the demo scene or the tutorial and checks turning, water flow, the
 * limited-steps and limited-water modes, and a loop built in code. Turns are cell commands and
 * time passes only through wait commands, so each assert depends on the waits before it. Cells are
 * read back as strings through run.Cell. Some tests also call ConnectionManager, WaterFilling and
 * WaterMeshAnim members directly and read their counters and states.
 */
using System.Collections.Generic;
using System.Linq;
using Coomon;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Turning pieces, the water, the game modes, the end of a run and the restart.
    /// </summary>
    public class WaterTests
    {
        [Fact]
        public void PiecesTurnAQuarterOnlyWhileTheRunGoesAndFixedOnesNever()
        {
            using (GameRun run = new GameRun())
            {
                // A turn half a second in leaves the piece at 180, so turns wait for the run to
                // start. Later, cell 2, 0 still reads s90 after a tap, while 3, 0 goes one quarter
                // from 180 to 270 and raises dust.
                run.Do("wait 0.5", "cell 3 0");
                Assert.Equal("S180", run.Cell(3, 0));
                run.Do("wait 3", "cell 2 0", "wait 0.5");
                Assert.Equal("s90", run.Cell(2, 0));
                run.Do("cell 3 0", "wait 0.5");
                Assert.StartsWith("S270~", run.Cell(3, 0));
                Assert.True(run.Printed("particles: Dust"));
            }
        }

        [Fact]
        public void WaterFlowsThroughJoinedPiecesPoursAtOpenEndsAndDrainsWhatATurnCutsOff()
        {
            using (GameRun run = new GameRun("demoscene", "Level_0_1"))
            {
                run.Do("wait 2");
                Assert.Equal("IN~v", run.Cell(0, -1));
                Assert.Equal("C0", run.Cell(0, 0));

                // Turning the corner at 0, 0 from 0 to 90 joins it to the source, and the trailing
                // v moves from the source to the corner.
                run.Do("cell 0 0", "wait 2");
                Assert.Equal("IN~", run.Cell(0, -1));
                Assert.Equal("C90~v", run.Cell(0, 0));
                Assert.Equal("S180", run.Cell(1, 0));

                run.Do("cell 1 0", "wait 3");
                Assert.Equal("S270~", run.Cell(1, 0));
                Assert.Equal("C270~v", run.Cell(2, 0));

                // Turning the straight to 0 cuts off the corner at 2, 0, which loses its marks.
                // The corner at 0, 0 keeps its marks, and no water animation is left counted.
                run.Do("cell 1 0", "wait 1.5");
                Assert.Equal("S0", run.Cell(1, 0));
                Assert.Equal("C270", run.Cell(2, 0));
                Assert.Equal("C90~v", run.Cell(0, 0));
                Assert.Equal(0, ConnectionManager.Instance.waterAnimsCounter);

                // A fill started both by its animation's event and by code is counted once.
                Shape dry = BoardManager.Instance.boardCellList.Select(c => c.GetComponentInChildren<Shape>()).First(s => s != null && s.GetExits().All(c => c.waterfall == null));
                WaterFillingAnimationsEventsHandler events = dry.GetComponentInChildren<WaterFillingAnimationsEventsHandler>();
                events.AnimStart("WaterIn");
                events.AnimStart("WaterIn");
                events.AnimEnd("WaterIn");
                Assert.Equal(0, ConnectionManager.Instance.waterAnimsCounter);

                // Stopping a waterfall that a connector does not have leaves the connector without one.
                Shape wet = BoardManager.Instance.boardCellList.Select(c => c.GetComponentInChildren<Shape>()).First(s => s != null && s.GetExits().Any(c => c.waterfall != null));
                // fed is an exit of a wet shape that has no waterfall, and other is the first exit
                // of the dry shape. Each stop call is made on a connector without one.
                ModuleConnector fed = wet.GetExits().First(c => c.waterfall == null), other = dry.GetExits()[0];
                fed.waterFilling.StopWaterFall(fed);
                other.waterFilling.StopWaterFallInstantly(other);
                run.Do("wait 1");
                Assert.Null(fed.waterfall);
                Assert.Null(other.waterfall);

                // A drain in several groups lowers them all.
                Water.WaterMeshAnim water = wet.GetComponentInChildren<Water.WaterMeshAnim>();
                // The vertices are split into two index groups. Ten vertices give 0..4 and 5..9;
                // eleven give 0..4 and 5..10, so the second group takes the odd vertex.
                int half = water.mesh.vertexCount / 2;
                int[] second = Enumerable.Range(half, water.mesh.vertexCount - half).ToArray();
                water.StopOldAndStartCoroutine(water.Drain(new[] { Enumerable.Range(0, half).ToArray(), second }, true));
                run.Do("wait 0.2");
                // Two tenths of a second in, every vertex of the second group must already be
                // below the full-fill height.
                Assert.All(second, v => Assert.True(water.mesh.vertices[v].y < Style.Instance.style.yAtFullFilled));
            }
        }

        [Fact]
        public void ATurnThatRejoinsADrainingPieceRefillsItFromEmpty()
        {
            using (GameRun run = new GameRun("demoscene", "Level_2_0"))
            {
                run.Do("wait 1.5", "cell 0 0", "wait 4");
                // After the first turn and four seconds, the tee at 1, 1 reads T180~vv. Turning it
                // leaves the straight at 2, 1 without water at 0.4 seconds, and it has water again
                // a second later.
                Assert.Equal("T180~vv", run.Cell(1, 1));
                run.Do("cell 1 1", "wait 0.4");
                Assert.Equal("S90", run.Cell(2, 1));
                run.Do("wait 1");
                Assert.Equal("S90~", run.Cell(2, 1));
            }
        }

        [Fact]
        public void FinalModuleIsFoundByJoinedPiecesBeforeTheWaterGetsThere()
        {
            using (GameRun run = new GameRun("demoscene", "Level_0_1"))
            {
                run.Do("wait 0.1");
                // Nothing is joined at the start, so no final module is found, and
                // GetYAtSameConnector gives -1 for the connector under cell 6.
                Assert.False(ConnectionManager.Instance.FindFinalModule());
                Assert.Equal(-1, ConnectionManager.Instance.GetYAtSameConnector(BoardManager.Instance.boardCellList[6].GetComponentInChildren<ModuleConnector>()));
                // These turns join a path to the exit, with 3, 2 turned twice. The final module is
                // found while the exit still reads plain OUT.
                run.Do("cell 0 0", "cell 1 0", "cell 2 1", "cell 3 2", "wait 0.35", "cell 3 2", "wait 0.35");
                Assert.True(ConnectionManager.Instance.FindFinalModule());
                Assert.True(ConnectionManager.Instance.IsFinalModuleBeforeLoseFound);
                Assert.Equal("OUT", run.Cell(3, 3));
            }
        }

        [Fact]
        public void LimitedStepsWinsAtTheExitLosesWhenStepsRunOutAndRestartsEitherWay()
        {
            using (GameRun run = GameRun.AtMenu())
            {
                run.Play("Level 1-1");
                run.Solve("0_0");
                run.Do("tap Continue", "wait 5");
                run.Play("Level 1-2");
                // Level 1-2 starts with 8 steps. Eight turns of the tee at 0, 2 use them all, and
                // three seconds later the game is lost; after that, a turn no longer moves 0, 0.
                Assert.Contains("StepsSign(Clone)/Counter: 8 (x 0.0)", run.Shows("texts"));
                for (int i = 0; i < 8; i++)
                    run.Do("cell 0 2", "wait 0.35");
                run.Do("wait 3");
                var lost = run.Shows("texts");
                Assert.Contains("GameOverDialog/Title: Try again", lost);
                Assert.Contains("StepsSign(Clone)/Counter: 0 (x 0.0)", lost);
                run.Do("cell 0 0", "wait 0.5");
                Assert.Equal("C0", run.Cell(0, 0));

                run.Do("tap Restart", "wait 5");
                Assert.Equal("T0", run.Cell(0, 2));
                Assert.Contains("StepsSign(Clone)/Counter: 8 (x 0.0)", run.Shows("texts"));
                // Solving after the restart leaves 3 of the 8 steps, which shows star 2 but not
                // star 3.
                run.Solve("0_1");
                var won = run.Shows("texts");
                Assert.Contains("StepsSign(Clone)/Counter: 3 (x 0.0)", won);
                Assert.Contains("Star 2: shown", won);
                Assert.DoesNotContain("Star 3: shown", won);

                run.Do("tap Restart", "wait 5");
                Assert.Equal("IN~v", run.Cell(0, -1));
                Assert.Equal("C0", run.Cell(0, 0));
                run.Solve("0_1");
                // Level_complete is printed once for level 1-1 and once for each of the two wins
                // here, so the count less one is 2.
                Assert.Equal(2, run.Lines.Count(l => l.StartsWith("analytics: Level_complete")) - 1);
            }
        }

        [Fact]
        public void LimitedWaterSpendsWhileWaterfallsPourLosesWhenItRunsOutAndWinsOnceSettled()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 10");
                // The tutorial's water counter reads 13 after ten seconds and runs out within ten
                // more, which ends in a loss.
                Assert.Contains("WaterSign(Clone)/Counter: 13 (x 0.0)", run.Shows("texts"));
                run.Do("wait 10");
                var lost = run.Shows("texts");
                Assert.Contains("GameOverDialog/Title: Try again", lost);
                Assert.Equal("IN", run.Cell(4, 0));

                run.Do("tap Restart", "wait 5");
                // Restart sets the counter to 28. A second after the turn at 3, 0 the level is
                // still not complete. The win comes six seconds later with 27 left and three
                // stars.
                Assert.Contains("WaterSign(Clone)/Counter: 28 (x 0.0)", run.Shows("texts"));
                run.Do("cell 3 0", "wait 1");
                Assert.DoesNotContain(run.Lines, l => l.StartsWith("analytics: Level_complete"));
                run.Do("wait 6");
                var won = run.Shows("texts");
                Assert.Contains("WaterSign(Clone)/Counter: 27 (x 0.0)", won);
                Assert.Contains("Star 3: shown", won);
                Assert.Equal("OUT~", run.Cell(-1, 0));
            }
        }

        // A 3x2 loop: the source feeds a tee whose two sides meet again in the top straight.
        private static LevelScriptableObject Loop()
        {
            var pieces = new Dictionary<(int, int), (ShapeTypeEnum, float, LinkTypeEnum)>
            {
                { (1, -1), (ShapeTypeEnum.Straight, 0, LinkTypeEnum.In) },
                { (1, 0), (ShapeTypeEnum.Tee, 90, LinkTypeEnum.Empty) },
                { (0, 0), (ShapeTypeEnum.Corner, 0, LinkTypeEnum.Empty) },
                { (2, 0), (ShapeTypeEnum.Corner, 270, LinkTypeEnum.Empty) },
                { (0, 1), (ShapeTypeEnum.Corner, 90, LinkTypeEnum.Empty) },
                { (2, 1), (ShapeTypeEnum.Corner, 180, LinkTypeEnum.Empty) },
                { (1, 1), (ShapeTypeEnum.Straight, 90, LinkTypeEnum.Empty) }
            };
            LevelScriptableObject level = ScriptableObject.CreateInstance<LevelScriptableObject>();
            level.Cols = 3;
            level.Rows = 2;
            level.LevelGrid = new List<ScriptableObjStruct>();
            // x runs from -1 to 3 and z from -1 to 2, with z changing fastest, so the 3 by 2 grid
            // gets its one-cell border: 5 * 4 = 20 entries. Cells missing from pieces get the
            // default tuple.
            for (int x = -1; x <= 3; x++)
                for (int z = -1; z <= 2; z++)
                {
                    pieces.TryGetValue((x, z), out var piece);
                    level.LevelGrid.Add(new ScriptableObjStruct { Position = new Vector3(x, 0, z), Rotation = new Vector3(0, piece.Item2, 0), ShapeType = piece.Item1, LinkType = piece.Item3 });
                }
            return level;
        }

        [Fact]
        public void AModuleFedFromTwoSidesKeepsItsWaterWhenOneIsTurnedAway()
        {
            using (GameRun run = new GameRun("demoscene", "Level_0_1"))
            {
                PlayerPrefs.SetInt(Tags.TUTORIAL, 0);
                BoardManager.Instance.LoadFromScriptableObj(Loop());
                run.Do("wait 8");
                // Four z values follow each x, so in grid order the top straight at 1, 1 sits at
                // (1 + 1) * 4 + (1 + 1) = 10, and the corner at 0, 1 sits at 6.
                ModuleConnector[] top = BoardManager.Instance.boardCellList[10].GetComponentInChildren<Shape>().GetExits();
                Assert.All(top, c => Assert.Equal(WaterStateEnum.WaterTurnOn, c.WaterState));

                run.Do("cell 0 0", "wait 0.1");
                // Turning the corner at 0, 0 away leaves one exit of the top straight on, while
                // every exit of the corner at 0, 1 goes off within a tenth of a second.
                Assert.Single(top, c => c.WaterState == WaterStateEnum.WaterTurnOn);
                Assert.All(BoardManager.Instance.boardCellList[6].GetComponentInChildren<Shape>().GetExits(), c => Assert.Equal(WaterStateEnum.WaterTurnOff, c.WaterState));
                run.Do("wait 4");
                Assert.Equal("C90~v", run.Cell(0, 1));
                Assert.Equal("C90~v", run.Cell(0, 0));
                Assert.Equal("S90~", run.Cell(1, 1));
            }
        }
    }
}
