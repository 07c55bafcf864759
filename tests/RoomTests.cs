/*
 * Drives whole game runs through GameRun commands and checks four things: the tutorial level, the
 * scenery of the first level, the generation room opened on a named level, and the board editing
 * calls. Each test opens its own run in a using block, so the run is disposed when the test ends.
 * Tests move time forward with wait commands, then read cells, printed lines or scene objects
 * found by path. The welder test needs no run and works on a mesh it builds itself.
 */
using System.IO;
using System.Linq;
using Board.Shapes;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The tutorial, the level environment, the generation room and the level design tools.
    /// </summary>
    public class RoomTests
    {
        [Fact]
        public void TutorialPulsesItsPieceUntilWaterJoinsItThenIsOverForGood()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                // Three seconds in, cell 3, 0 reads S180*. After one turn and a second it reads
                // S270~, and the shape under cell 21 is back at unit scale.
                Assert.Equal("S180*", run.Cell(3, 0));
                run.Do("cell 3 0", "wait 1");
                Assert.Equal("S270~", run.Cell(3, 0));
                Assert.Equal(Vector3.one, BoardManager.Instance.boardCellList[21].GetComponentInChildren<Shape>().meshFilter.transform.localScale);

                // A second start, after the tutorial was finished, must not bring the marker back:
                // reached from the menu, the same cell reads S180 with no asterisk.
                run.Start();
                run.Do("wait 2");
                run.Play("Level 1-1");
                Assert.Equal("S180", run.Cell(3, 0));
            }
        }

        [Fact]
        public void EnvironmentComesWithItsLevelPlaysOnAWinAndRewindsOnARestart()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                // Both water meshes are held before the win so later asserts read the same mesh
                // objects while the animation moves their vertices. The full aqueduct starts above
                // 0.04 and the empty one at zero.
                Mesh aqueductWater = Host.Commands.Find("level_0_0(Clone)/Aqueduct").transform.GetComponentInChildren<Water.WaterMeshAnim>().mesh;
                Mesh fullWater = Host.Commands.Find("level_0_0(Clone)/Full aqueduct").transform.GetComponentInChildren<Water.WaterMeshAnim>().mesh;
                Assert.True(run.Printed("sound: watermill (loop)"));
                Assert.True(fullWater.vertices.All(v => v.y > 0.04f));
                Assert.True(aqueductWater.vertices.All(v => v.y == 0));
                Assert.False(Host.Commands.Find("level_0_0(Clone)/Rocks/Rock 1").transform.GetComponent<MeshRenderer>().enabled);
                Assert.Equal(6, Host.Commands.Find("level_0_0(Clone)/Rocks").transform.GetComponent<MeshFilter>().sharedMesh.vertexCount);
                Material bridge = Host.Commands.Find("level_0_0(Clone)/Bridge").transform.GetComponent<MeshRenderer>().sharedMaterial;
                Assert.Equal(0.3f, bridge.GetVector("_BottomBleed").y);
                Material river = Host.Commands.Find("level_0_0(Clone)/River").transform.GetComponent<MeshRenderer>().sharedMaterial;
                // The wave offset and the mill rotation are copied here so the asserts after the
                // win can show that both have moved.
                Vector4 wave = river.GetVector("_WaveOffset");
                Quaternion mill = Host.Commands.Find("level_0_0(Clone)/Watermill").transform.rotation;

                // A piece switched off and on again still takes part in the win.
                GameObject aqueduct = Host.Commands.Find("level_0_0(Clone)/Aqueduct");
                aqueduct.SetActive(false);
                aqueduct.SetActive(true);
                run.Solve("0_0");
                Assert.True(run.Printed("animation: wave on Flag"));
                Assert.True(aqueductWater.vertices.All(v => v.y > 0.04f));
                Assert.NotEqual(wave, river.GetVector("_WaveOffset"));
                Assert.NotEqual(mill.eulerAngles, Host.Commands.Find("level_0_0(Clone)/Watermill").transform.rotation.eulerAngles);
                Assert.True(run.Printed("animation: walk on Sheep"));

                // Five seconds after Restart, the flag is back at zero and the aqueduct water has
                // drained. Twenty more seconds without a solve end in Level_lose, and that loss
                // also empties the full aqueduct.
                run.Do("tap Restart", "wait 5");
                Assert.Equal(0, Host.Commands.Find("level_0_0(Clone)/Flag").transform.localEulerAngles.z);
                Assert.True(aqueductWater.vertices.All(v => v.y == 0));
                run.Do("wait 20");
                Assert.True(run.Printed("Level_lose"));
                Assert.True(fullWater.vertices.All(v => v.y == 0));
            }
        }

        [Fact]
        public void ASheepThatMayNotWalkKeepsToOneTurnAtATime()
        {
            using (GameRun run = new GameRun())
            {
                run.Do("wait 3");
                SheepBehaviour sheep = Host.Commands.Find("level_0_0(Clone)/Sheep").GetComponent<SheepBehaviour>();
                sheep.canWalk = false;
                // A hundred seconds spans many walk-or-rest cycles, so any coroutine that outlived
                // its cycle would push the count above two.
                run.Do("wait 100");
                // The walk-or-rest loop and one turn.
                Assert.True(Engine.CoroutinesOf(sheep) <= 2);
            }
        }

        [Fact]
        public void GenerationRoomPlaysItsLevelAtOnceWithoutMenuCloudsSavesOrDialogs()
        {
            using (GameRun run = new GameRun("demoscene", "Level_1_0"))
            {
                run.Do("wait 1");
                Assert.Equal("IN~v", run.Cell(2, -1));
                run.Solve("1_0");
                Assert.True(run.Printed("sound: win"));
                // The menu scene, the cloud particles and the show animation must not have been
                // printed at any point of this run.
                Assert.False(run.Printed("scene loaded: Menu") || run.Printed("particles: Clouds") || run.Printed("animation: show"));
                Assert.False(File.Exists(Path.Combine(run.DataPath, Tags.SAVE_NAME + ".sav")));
            }
        }

        [Fact]
        public void DesignToolsGenerateSaveLoadAndEditABoard()
        {
            using (GameRun run = new GameRun("demoscene", "Level_1_0"))
            {
                BoardManager board = BoardManager.Instance;
                LevelScriptableObject level = board.level;
                board.levelId = level.id;
                // levelId is set from the loaded level before saving. The saved copy must then
                // match the source in grid, sizes and id.
                LevelScriptableObject saved = board.SaveToScriptableObj();
                Assert.Equal(level.LevelGrid, saved.LevelGrid);
                Assert.Equal((level.Cols, level.Rows, level.id), (saved.Cols, saved.Rows, saved.id));

                board.GenerateBoard();
                run.Do("wait 0.1");
                // The generated board has a one-cell border on every side. For 3 columns and 2
                // rows that gives 5 * 4 = 20 cells, of which 20 - 6 = 14 = 2 * (3 + 2) + 4 are
                // border cells.
                Assert.Equal((board.columns + 2) * (board.rows + 2), board.boardCellList.Count);
                Assert.Equal(2 * (board.columns + board.rows) + 4, board.boardHolder.GetComponentsInChildren<BorderCell>().Length);

                board.LoadFromScriptableObj(saved);
                run.Do("wait 0.1");
                Cell cell = board.boardCellList[9].GetComponent<Cell>();
                cell.ShapeType = ShapeTypeEnum.Tee;
                // The new ShapeType reaches the board through UpdateCell and a short wait, which
                // leave a Tee shape under cell 9. A border cell rebuilds through UpdateShapeType
                // and then holds a BorderShape.
                board.UpdateCell(cell);
                run.Do("wait 0.1");
                Assert.Equal(ShapeTypeEnum.Tee, board.boardCellList[9].GetComponentInChildren<Shape>().ShapeType);
                BorderCell border = board.boardCellList[0].GetComponent<BorderCell>();
                border.ShapeType = ShapeTypeEnum.Straight;
                border.UpdateShapeType();
                Assert.NotNull(border.GetComponentInChildren<BorderShape>());

                board.LoadFromScriptableObj(saved);
                run.Do("wait 0.1");
                // Cell 9 is tilted before RandomizeCells and cell 10 after it, so
                // NormalizeCellsRotation must round both. The value 269.9 goes to the nearest
                // quarter, 270, and every cell ends on a multiple of 90.
                board.boardCellList[9].transform.localEulerAngles = new Vector3(0, 100, 0);
                board.RandomizeCells();
                board.boardCellList[10].transform.localEulerAngles = new Vector3(0, 269.9f, 0);
                board.NormalizeCellsRotation();
                Assert.All(board.boardCellList, c => Assert.Equal(0, c.transform.localEulerAngles.y % 90));
                Assert.Equal(270, board.boardCellList[10].transform.localEulerAngles.y);
                // ClearAllCells removes every shape under the board holder but keeps each cell's
                // link type, in the same order as the saved grid.
                board.ClearAllCells();
                Assert.Empty(board.boardHolder.GetComponentsInChildren<AbstractShape>());
                Assert.Equal(saved.LevelGrid.Select(c => c.LinkType), board.boardCellList.Select(c => c.GetComponent<AbstractCell>().LinkType));
            }
        }

        [Fact]
        public void AutoWeldMergesVerticesNearerThanTheThreshold()
        {
            Mesh mesh = new Mesh
            {
                vertices = new[] { Vector3.zero, new Vector3(0.001f, 0, 0), Vector3.right, Vector3.forward },
                triangles = new[] { 0, 2, 3, 1, 3, 2 }
            };
            MeshOptimizer.AutoWeld(mesh, 0.0001f, 1f);
            Assert.Equal(3, mesh.vertexCount);
            // The expected indices show vertex 1 folded into vertex 0 and the later vertices moved
            // down by one. Triangle 0,2,3 becomes 0,1,2, and 1,3,2 becomes 0,2,1.
            Assert.Equal(new[] { 0, 1, 2, 0, 2, 1 }, mesh.triangles);
        }
    }
}
