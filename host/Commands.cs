using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Board.Shapes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The typed commands that stand in for touches, and what the player would see on screen.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Every line the host prints goes through this delegate, so replacing it sends all command
        /// echoes and reports elsewhere.
        /// </summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>
        /// Runs one command line; false when the game is to end.
        /// </summary>
        public static bool Run(string line)
        {
            line = line.Trim();
            // Blank lines and lines starting with # are skipped without an echo and never end the
            // game.
            if (line.Length == 0 || line.StartsWith("#"))
                return true;
            // The echo comes before the command runs, so its output follows the line that caused
            // it.
            Output("> " + line);
            // This splits only at the first space, so an argument such as "Full aqueduct" or a
            // path keeps its inner spaces.
            string[] words = line.Split(new[] { ' ' }, 2);
            string argument = words.Length > 1 ? words[1].Trim() : string.Empty;
            switch (words[0])
            {
                case "tap":
                    if (!Engine.Tap(Find(argument)))
                        Output("nothing to tap: " + argument);
                    break;
                case "cell":
                    TapCell(argument);
                    break;
                case "key":
                    if (argument == "escape")
                        Engine.PressKey(KeyCode.Escape);
                    else
                        Output("unknown key: " + argument);
                    break;
                case "wait":
                    // The invariant culture makes "0.5" parse the same in every locale. Text that
                    // is not a number throws here.
                    Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "board":
                    PrintBoard();
                    break;
                case "texts":
                    PrintTexts();
                    break;
                case "quit":
                    return false;
                default:
                    Output("unknown command: " + words[0]);
                    break;
            }
            // A command may also end the game through the engine, for example a tap on a button
            // that quits.
            return !Engine.QuitRequested;
        }

        private static IEnumerable<GameObject> SceneObjects()
        {
            // Scenes are searched in load order and each root depth first. GetComponentsInChildren
            // skips inactive objects by default.
            for (int i = 0; i < SceneManager.sceneCount; i++)
                foreach (GameObject root in SceneManager.GetSceneAt(i).GetRootGameObjects())
                    foreach (Transform t in root.GetComponentsInChildren<Transform>())
                        yield return t.gameObject;
        }

        private static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        /// <summary>
        /// The first active object of that name, or whose path ends with that path.
        /// </summary>
        public static GameObject Find(string nameOrPath)
        {
            // A "/" is put before both sides so only whole name segments match. "Back" matches
            // "Canvas/Back" but not "Canvas/GoBack".
            return SceneObjects().FirstOrDefault(go => ("/" + PathOf(go.transform)).EndsWith("/" + nameOrPath));
        }

        private static int CellIndex(BoardManager board, int x, int z)
        {
            for (int i = 0; i < board.level.LevelGrid.Count; i++)
            {
                Vector3 p = board.level.LevelGrid[i].Position;
                // Positions are rounded, so a cell at 2.9999 still counts as x 3. The result is -1
                // when no cell stands there.
                if (Mathf.RoundToInt(p.x) == x && Mathf.RoundToInt(p.z) == z)
                    return i;
            }
            return -1;
        }

        private static BoardManager Board
        {
            // This is null until the board has been laid out, not only when there is no
            // BoardManager.
            get { return BoardManager.Instance != null && BoardManager.Instance.boardHolder != null ? BoardManager.Instance : null; }
        }

        private static void TapCell(string argument)
        {
            string[] xz = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // A missing board or a word count other than two gives -1. Words that are not integers
            // throw.
            int index = Board == null || xz.Length != 2 ? -1 : CellIndex(Board, int.Parse(xz[0]), int.Parse(xz[1]));
            Shape shape = index < 0 ? null : Board.boardCellList[index].GetComponentInChildren<Shape>();
            if (shape == null || !Engine.Tap(shape.gameObject))
                Output("no piece to tap at " + argument);
        }

        /// <summary>
        /// Each cell: its piece (S straight, C corner, T tee; lower case when fixed) and turn in
        /// degrees, IN the source, OUT the exit; ~ water in it, v a waterfall from it, * the
        /// tutorial's pulse; . an empty cell.
        /// </summary>
        public static void PrintBoard()
        {
            BoardManager board = Board;
            if (board == null)
            {
                Output("no board");
                return;
            }
            Output("board " + board.columns + "x" + board.rows + ", x from -1 to " + board.columns);
            // Rows are printed from the top row down, and x runs from -1 to columns, so the border
            // ring is included.
            for (int z = board.rows; z >= -1; z--)
            {
                string row = "z=" + z.ToString().PadLeft(2) + " |";
                for (int x = -1; x <= board.columns; x++)
                {
                    int index = CellIndex(board, x, z);
                    // "?" marks a coordinate with no cell. Padding to 6 keeps the columns aligned
                    // until a token such as "C270~v*" is longer.
                    row += " " + (index < 0 ? "?" : CellToken(board.boardCellList[index])).PadLeft(6);
                }
                Output(row);
            }
        }

        private static string CellToken(GameObject cell)
        {
            AbstractShape shape = cell.GetComponentInChildren<AbstractShape>();
            if (shape == null)
                return ".";
            ModuleConnector[] connectors = shape.GetExits();
            string token;
            // The starter is checked first, so a piece that is both source and exit shows IN.
            if (connectors.Any(c => c.IsStarter))
                token = "IN";
            else if (connectors.Any(c => c.IsFinal))
                token = "OUT";
            else
            {
                string letter = shape.ShapeType.ToString().Substring(0, 1);
                bool isFixed = shape.ShapeType.ToString().EndsWith("Fixed");
                // The turn is read from child 0, the part that turns. The % 360 is needed because
                // 359.6 rounds to 360, which then shows as 0.
                token = (isFixed ? letter.ToLowerInvariant() : letter) + Mathf.RoundToInt(shape.transform.GetChild(0).eulerAngles.y) % 360;
            }

            Vector3[] water = shape.RefWaterAnim.GetComponent<MeshFilter>().sharedMesh.vertices;
            // Water counts only while its renderer is on and some vertex has risen above the
            // style's visibility height.
            if (shape.RefWaterAnim.GetComponent<MeshRenderer>().enabled && water.Any(v => v.y > global::Style.Instance.style.yBecomeVisible))
                token += "~";
            // There is one "v" for each connector whose waterfall is showing.
            foreach (ModuleConnector connector in connectors)
                if (connector.waterfall != null && connector.waterfall.meshFilter.GetComponent<MeshRenderer>().enabled)
                    token += "v";
            if (shape is Shape turnable && turnable.meshFilter.GetComponent<ShapeTutorialAnimator>() != null && turnable.meshFilter.GetComponent<ShapeTutorialAnimator>().enabled)
                token += "*";
            return token;
        }

        private static string Label(Transform t)
        {
            // Only the parent's name and the object's own name are used, not the full path.
            return t.parent == null ? t.name : t.parent.name + "/" + t.name;
        }

        private static bool Shows(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                // Any ancestor group that is nearly transparent hides the text, even when the text
                // itself is enabled.
                if (group != null && group.alpha < 0.05f)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// The words on screen: the text meshes (with their distance across from the camera's
        /// centre), the UI texts, the 3D buttons with the sprite drawn on them (off when they take
        /// no taps), and the stars shown.
        /// </summary>
        public static void PrintTexts()
        {
            // Without a main camera, the offsets are measured from x 0.
            float cameraX = Camera.main != null ? Camera.main.transform.position.x : 0;
            foreach (TextMesh text in UnityEngine.Object.FindObjectsOfType<TextMesh>())
            {
                MeshRenderer renderer = text.GetComponent<MeshRenderer>();
                // A text mesh with no renderer counts as shown.
                if (!string.IsNullOrEmpty(text.text) && text.color.a > 0.05f && (renderer == null || renderer.enabled))
                    Output(Label(text.transform) + ": " + text.text + " (x " + (text.transform.position.x - cameraX).ToString("0.0", CultureInfo.InvariantCulture) + ")");
            }
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
            {
                if (!string.IsNullOrEmpty(text.text) && text.enabled && Shows(text.transform))
                    Output(Label(text.transform) + ": " + text.text);
            }
            foreach (UI.Button3D button in UnityEngine.Object.FindObjectsOfType<UI.Button3D>())
            {
                if (button.normalRenderer == null || !button.normalRenderer.enabled || button.normalRenderer.color.a < 0.05f)
                    continue;
                string line = button.name + ": " + (button.normalRenderer.sprite == null ? "-" : button.normalRenderer.sprite.name);
                // Child 1 is the Stars object, because Button3D creates Pressed as child 0 before
                // the menu adds Stars.
                SpriteRenderer stars = button is MenuLevelButton ? button.transform.GetChild(1).GetComponent<SpriteRenderer>() : null;
                if (stars != null && stars.sprite != null)
                    line += ", " + stars.sprite.name;
                Output(line + (button.clickable ? string.Empty : " (off)"));
            }
            foreach (Star star in UnityEngine.Object.FindObjectsOfType<Star>())
            {
                Image image = star.GetComponent<Image>();
                // A star needs alpha above 0.5, which is stricter than the 0.05 used for texts.
                if (image.enabled && image.color.a > 0.5f && Shows(star.transform))
                    Output(star.name + ": shown");
            }
        }
    }
}
