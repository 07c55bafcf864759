/*
 * Builds and edits the board: a Board holder whose child cells are either generated as a grid
 * ringed by border cells or loaded from a LevelScriptableObject, and can be saved back to one.
 * Cell positions are stored in grid units and shifted by alignmentIncVector when placed; saving
 * adds the shift back, so a load and save round-trip while columns and rows are unchanged.
 * boardCellList mirrors the holder's children, and UpdateCellsList rebuilds it from them. Restart,
 * RandomizeCells and NormalizeCellsRotation act on the placed cells.
 */
using System;
using Coomon;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class BoardManager : MonoBehaviour
{
    [Serializable]
    public class Count
    {
        public int Minimum;
        public int Maximum;

        public Count(int min, int max)
        {
            Minimum = min;
            Maximum = max;
        }
    }
    
    //DEVELOPMENT tools-----------------------------------------------------
    public LevelScriptableObject level;
    //----------------------------------------------------------------------
    
    [Header("Board properties")]
    public List<GameObject> boardCellList;
    public Transform boardHolder;
    
    [Header("Prefabs")]
    public GameObject cellPrefab; // used if a level is generated and not loaded
    public GameObject borderCellPrefab; // used if a level is generated and not loaded
    
    public static BoardManager Instance;


    [Header("Level properties")]
    public LevelAndChapterNum levelId = new LevelAndChapterNum();
    public int columns = 8;
    public int rows = 6;

    private List <Vector3> gridPosition = new List <Vector3>();

    // Use this for initialization
    void Awake()
    {
        // Only the first BoardManager is kept; a later one destroys its GameObject.
        if (Instance == null)
        {
            Instance = this;
        } else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }
 

    private Vector3 alignmentIncVector
    {
        get
        {
            // Centers the grid on the holder: for 8 columns and 6 rows it is (3.25, 0, 2.25), so
            // grid cell (0, 0) lands at (-3.25, 0, -2.25).
            return new Vector3(columns / 2f - 0.75f, 0, rows / 2f - 0.75f);
        }
    }

    void Start () {
        
    }
    
    void InitialiseList()
    {
        // gridPosition is refilled here for RandomPosition, which removes entries as it uses them.
        gridPosition.Clear();
        
        boardCellList = new List<GameObject>();

        Vector3 alignment = alignmentIncVector;

        // Indices run from -1 to columns and rows inclusive, adding a one-cell border ring: 8 by 6
        // gives 10 by 8 = 80 cells, 32 of them border cells.
        for(int i = -1; i <= columns; i++)
        {
            for(int j = -1; j <= rows; j++)
            {

                Vector3 tmpPosition = new Vector3(i, 0, j);
                gridPosition.Add(tmpPosition);

                GameObject tmp;
                if (i == columns || j == rows || i == -1 || j == -1)
                {
                    tmp = InstantiateCell(borderCellPrefab);
                }
                else
                {
                    tmp = InstantiateCell(cellPrefab);
                }
                
                // Set while unparented; SetParent keeps the world position, which equals this
                // local one because the new holder sits at the origin.
                tmp.transform.localPosition = tmpPosition - alignment;
                tmp.transform.localEulerAngles = Vector3.zero;
                tmp.transform.SetParent(boardHolder);

                boardCellList.Add(tmp);
            }
        }
    }

    public void LoadFromScriptableObj()
    {
        LoadFromScriptableObj(level);
    }

    public void LoadFromScriptableObj(LevelScriptableObject pLevel)
    {
        level = pLevel;
        
        boardCellList.Clear();
        
        // delete old board
        if (boardHolder != null)
        {
            // Destroy is not allowed in edit mode, so outside play in the editor DestroyImmediate
            // is used.
            if (!Application.isPlaying && Application.isEditor)
            {
                DestroyImmediate(boardHolder.gameObject);
            }
            else
            {
                Destroy(boardHolder.gameObject);
            }
        }
        boardHolder = new GameObject("Board").transform;
       
        // setup a new board
        columns = pLevel.Cols;
        rows = pLevel.Rows;

        for (int i = 0; i < pLevel.LevelGrid.Count; i++)
        {
            GameObject tmp;
            //for border draw border prefabs, else draw regular cells
            if (pLevel.LevelGrid[i].Position.x == -1 || pLevel.LevelGrid[i].Position.z == -1 ||
                pLevel.LevelGrid[i].Position.x == pLevel.Cols || pLevel.LevelGrid[i].Position.z == pLevel.Rows)
            {
                tmp = InstantiateCell(borderCellPrefab);
                // SetType runs before the cell is moved, so the exit flags it sets are recomputed
                // below once the cell is in place.
                tmp.GetComponent<AbstractCell>().SetType(pLevel.LevelGrid[i].ShapeType, pLevel.LevelGrid[i].LinkType);
                tmp.transform.localPosition = pLevel.LevelGrid[i].Position - alignmentIncVector;
                tmp.transform.localEulerAngles = pLevel.LevelGrid[i].Rotation;
                tmp.transform.SetParent(boardHolder);

                if (pLevel.LevelGrid[i].LinkType == LinkTypeEnum.Out)
                {
                    var exits = tmp.GetComponentInChildren<AbstractShape>().GetExits();
                    // Of the shape's first two exits, the one farther from the holder gets the
                    // flag: with distances 4.0 and 3.2 exit 0 is final; equal distances flag exit
                    // 1.
                    var byDistance = Vector3.Magnitude(exits[0].transform.position - boardHolder.position) >
                                     Vector3.Magnitude(exits[1].transform.position - boardHolder.position);
                    exits[0].IsFinal = byDistance;
                    exits[1].IsFinal = !byDistance;
                }
                else if (pLevel.LevelGrid[i].LinkType == LinkTypeEnum.In)
                {
                    var exits = tmp.GetComponentInChildren<AbstractShape>().GetExits();
                    var byDistance = Vector3.Magnitude(exits[0].transform.position - boardHolder.position) >
                                     Vector3.Magnitude(exits[1].transform.position - boardHolder.position);
                    exits[0].IsStarter = byDistance;
                    exits[1].IsStarter = !byDistance;
                }

                boardCellList.Add(tmp);
                continue;
            }

            tmp = InstantiateCell(cellPrefab);
            tmp.GetComponent<AbstractCell>().SetType(pLevel.LevelGrid[i].ShapeType, pLevel.LevelGrid[i].LinkType);
            tmp.transform.localPosition = pLevel.LevelGrid[i].Position - alignmentIncVector;
            tmp.transform.localEulerAngles = pLevel.LevelGrid[i].Rotation;
            tmp.transform.SetParent(boardHolder);
            boardCellList.Add(tmp);
        }
    }

    public LevelScriptableObject SaveToScriptableObj()
    {
        // Rebuilds the list from the holder's children first, so cells added or removed under the
        // holder since the load are saved.
        UpdateCellsList();

        LevelScriptableObject asset = ScriptableObject.CreateInstance("LevelScriptableObject") as LevelScriptableObject;

        List<ScriptableObjStruct> LevelGrid = new List<ScriptableObjStruct>();
        for (int i = 0; i < boardCellList.Count; i++)
        {
            ScriptableObjStruct scriptableObjStruct = new ScriptableObjStruct();
            // Adding the alignment back turns the placed position into grid units, inverting the
            // subtraction done on load.
            scriptableObjStruct.Position = boardCellList[i].transform.localPosition + alignmentIncVector;
            scriptableObjStruct.Rotation = boardCellList[i].transform.localEulerAngles;
            scriptableObjStruct.ShapeType = boardCellList[i].GetComponent<AbstractCell>().ShapeType;
            scriptableObjStruct.LinkType = boardCellList[i].GetComponent<AbstractCell>().LinkType;
            LevelGrid.Add(scriptableObjStruct);
        }
        asset.id.LevelNum = levelId.LevelNum;
        asset.id.ChapterNum = levelId.ChapterNum;
        asset.LevelGrid = LevelGrid;
        asset.Rows = rows;
        asset.Cols = columns;
        
        return asset;
    }
    
    void BoardSetup()
    {
        boardHolder = new GameObject ("Board").transform;
    }

    public void NormalizeCellsRotation()
    {
        for (int k = 0; k < boardCellList.Count; k++)
        {
            // Snaps y rotation to the nearest multiple of 90; 100 becomes 90, 89.9 becomes 90.
            var yRotation = boardCellList[k].transform.localEulerAngles.y % 90;
            // localEulerAngles.y lies in 0 to 360, so the remainder is never negative; above 45 it
            // is made negative so the subtraction rounds up.
            if (yRotation > 45) yRotation -= 90;
            if (yRotation != 0)
            {
                var normalized = new Vector3(boardCellList[k].transform.localEulerAngles.x,
                    boardCellList[k].transform.localEulerAngles.y - yRotation,
                    boardCellList[k].transform.localEulerAngles.z);


                boardCellList[k].transform.localEulerAngles = normalized;
                Debug.Log("normalized: " + yRotation);
            }
        }
    }

    //RandomPosition returns a random position from our list gridPositions.
    Vector3 RandomPosition()
    {
        // Each draw removes its position, so positions never repeat; on an empty list the index
        // lookup throws.
        int randomIndex = Random.Range(0, gridPosition.Count);
        Vector3 randomPosition = gridPosition[randomIndex];
        gridPosition.RemoveAt(randomIndex);
        return randomPosition;
    }

    void LayoutObjectAtRandom(GameObject[] array, int min, int max)
    {
        // The int overload of Random.Range excludes max, so max+1 makes it inclusive: min 2 and
        // max 4 place 2 to 4 objects.
        int objCount = Random.Range(min, max+1);
        for(int i = 0; i < objCount; i++)
        {
            Vector3 randomPosition = RandomPosition();
            GameObject tileChoice = array[Random.Range(0, array.Length)];
            Instantiate(tileChoice, randomPosition, Quaternion.identity);
        }
    }

    public void GenerateBoard()
    {
        // Same teardown as LoadFromScriptableObj, then a fresh holder and a generated grid.
        if (boardHolder != null)
        {
            if (!Application.isPlaying && Application.isEditor)
            {
                DestroyImmediate(boardHolder.gameObject);
            }
            else
            {
                Destroy(boardHolder.gameObject);
            }
        }
        BoardSetup();
        InitialiseList();
    }


    public void UpdateCell(Cell cell)
    {
        // Read before the old cell is destroyed; the copy is parented first, so these local values
        // match the old cell's as a child of the holder.
        var cellPosition = cell.transform.localPosition;
        var cellEulerAngles = cell.transform.localEulerAngles;
        var shapeType = cell.ShapeType;
        // The replacement takes the old cell's slot in boardCellList; IndexOf returns -1 for a
        // cell not in the list, and RemoveAt then throws.
        int index = boardCellList.IndexOf(cell.gameObject);
        
        GameObject tmp = InstantiateCell(cellPrefab);
        tmp.transform.SetParent(boardHolder);
        tmp.transform.localPosition = cellPosition;
        tmp.transform.localEulerAngles = cellEulerAngles;
        tmp.GetComponent<Cell>().SetType(shapeType, cell.LinkType);
        
        boardCellList.RemoveAt(index);
        boardCellList.Insert(index, tmp);

        if (!Application.isPlaying && Application.isEditor)
        {
            DestroyImmediate(cell.gameObject);
        }
        else
        {
            Destroy(cell.gameObject);
        }
    }
        
    private GameObject InstantiateCell(GameObject prefab)
    {
        return Instantiate(prefab);
    }

    public void UpdateCellsList()
    {
        // Order follows the holder's sibling order, which is the order SaveToScriptableObj writes.
        int numberOfChildren = boardHolder.transform.childCount;
        
        boardCellList.Clear();

        for (int i = 0; i < numberOfChildren; i++)
        {
            boardCellList.Add(boardHolder.transform.GetChild(i).gameObject);
        }
    }

    public void ClearAllCells()
    {
        int numberOfChildren = boardHolder.transform.childCount;
        for (int i = 0; i < numberOfChildren; i++)
        {
            // Uses level.LevelGrid[i] by child index, which relies on the children being in the
            // order LoadFromScriptableObj created them.
            boardHolder.transform.GetChild(i).gameObject.GetComponent<AbstractCell>().SetType(ShapeTypeEnum.Empty, level.LevelGrid[i].LinkType);
        }
    }

    public void RandomizeCells()
    {
        // Only Cell components are turned; BorderCell derives from AbstractCell, not Cell, so
        // border pieces keep their rotation.
        Cell[] cells = boardHolder.GetComponentsInChildren<Cell>();
        float[] rotations = new[] {0f, 90f, 180f, 270f};
        for (int i = 0; i < cells.Length; i++)
        {
            // Rotate adds to the current angle, so each call turns a cell a further 0, 90, 180 or
            // 270 degrees.
            cells[i].transform.Rotate(0f, rotations[Random.Range(0, 4)], 0f);
        }
    }

    /// <summary>
    /// Resets each cell's first child and grandchild rotation and marks a turnable shape as not
    /// yet turned; border shapes (the source and the exit) have no such mark.
    /// </summary>
    public void Restart()
    {
        for (int i = 0; i < boardCellList.Count; i++)
        {
            // A cell set to Empty has no children after SetType, so this skips it.
            if (boardCellList[i].transform.childCount > 0)
            {
                var shape = boardCellList[i].transform.GetChild(0);
                shape.localEulerAngles = Vector3.zero;
                shape.transform.GetChild(0).localEulerAngles = Vector3.zero;
                if (shape.GetComponent<Shape>() != null) shape.GetComponent<Shape>().initialState = true;
            }
        }
    }
}
