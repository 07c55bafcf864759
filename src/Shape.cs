/*
 * A turnable pipe piece: a click asks PowerManager to act, then StartRotating plays the rotate
 * animation unless the piece is fixed, linked or already turning, and FinishRotate clears the
 * turning flag and raises the finish event. Fixed straight pieces get a random mirroring in Awake.
 */
using UnityEngine;
using VoxelBusters.DesignPatterns;

public class Shape : AbstractShape
{
    public MeshFilter meshFilter;
    private bool rotating;
    private Animator animator;
    private Animation animation;

    private int rotateHash = Animator.StringToHash("rotate_cw");

    [System.NonSerialized]
    public bool initialState = true;

    void Awake()
    {
        if (ShapeType == ShapeTypeEnum.StraightFixed)
        {
            // Picks one of four mirrorings of the mesh in x and y; 0 leaves it as it is.
            int rand = Random.Range(0, 4);
            Vector3 localScaleVect = Vector3.one;
            switch (rand)
            {
                case 3:
                    localScaleVect= new Vector3 (-1, -1, 1);
                    break;
                case 2:
                    localScaleVect = new Vector3(-1, 1, 1);
                    break;
                case 1:
                    localScaleVect = new Vector3(1, -1, 1);
                    break;
                case 0:
                    localScaleVect = new Vector3(1, 1, 1);
                    break;
            }
            meshFilter.transform.localScale = localScaleVect;
        }
    }

    // Use this for initialization
    void Start()
    {
        animation = GetComponent<Animation>();
    }

    public void StartRotate()
    {
        rotating = true;
    }

    public void ApplyRotation()
    {
        rotating = false;
    }

    public void FinishRotate()
    {
        ApplyRotation();
        FireRotateFinishEvent();
    }

    private void FireRotateFinishEvent()
    {
        FinishRotateEvent(this);
    }

    public void StartRotating()
    {
        var abstractCell = GetComponentInParent<AbstractCell>();
        // Source and exit cells have a link type and never turn, and nothing turns while the game
        // is stopped.
        if (abstractCell.LinkType != LinkTypeEnum.Empty || !GameManager.Instance.gameRunning)
            return;

        if (ShapeType != ShapeTypeEnum.StraightFixed && ShapeType != ShapeTypeEnum.CornerFixed &&
            ShapeType != ShapeTypeEnum.TeeFixed && !rotating)
        {
            StartRotateEvent(this);
            
            // The first tap plays the animation without turning the root; each later tap first
            // turns the root 90 degrees. BoardManager.Restart sets initialState back, so the
            // sequence starts over.
            if(!initialState) transform.Rotate(0, 90, 0);
                
            animation.Play();
            initialState = false;
            rotating = true;
        }
    }
    
    public void OnMouseDown()
    {
        if (PowerManager.Instance != null)
            PowerManager.Instance.Action();

        StartRotating();
    }
}
