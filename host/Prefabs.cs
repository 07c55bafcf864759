using System.Collections.Generic;
using Board.Shapes;
using Stores;
using UnityEngine;
using UnityStandardAssets.Water;
using Water;
using static Host.Compose;

namespace Host
{
    /// <summary>
    /// The prefabs that the project would hold as engine files, with blank placeholder art: a shape
    /// per ShapeTypeEnum value and the border shapes, the board cells, the waterfall, the mode
    /// signs, the unlock button and one level environment.
    /// </summary>
    public class Prefabs
    {
        public GameObject Cell, BorderCell, Waterfall, StepsSign, WaterSign, UnlockButton;

        public Prefabs()
        {
            // The waterfall is built first because every shape's water filling refers to it.
            Waterfall = Engine.BuildAsset(BuildWaterfall);
            Waterfall waterfall = Waterfall.GetComponent<Waterfall>();
            // This clip turns child 0 through 90 degrees over 0.3 seconds and names the
            // FinishRotate event.
            AnimationClip rotate = Clip("rotate", 0.3f, (go, t) => go.transform.GetChild(0).localEulerAngles = new Vector3(0, 90 * t, 0), "FinishRotate");

            List<GameObject> shapes = new List<GameObject>();
            // The pieces are added in this order to the cell's list. Border cells get only the
            // straight piece.
            foreach (ShapeTypeEnum type in new[] { ShapeTypeEnum.Straight, ShapeTypeEnum.Corner, ShapeTypeEnum.Tee, ShapeTypeEnum.StraightFixed, ShapeTypeEnum.CornerFixed, ShapeTypeEnum.TeeFixed })
                shapes.Add(Engine.BuildAsset(() => BuildShape(type, false, waterfall, rotate)));
            // A border piece gets no rotate clip, because BuildShape adds the clip and collider
            // only to turnable shapes.
            GameObject borderStraight = Engine.BuildAsset(() => BuildShape(ShapeTypeEnum.Straight, true, waterfall, null));

            Cell = Engine.BuildAsset(() =>
            {
                GameObject cell = Obj("Cell", null);
                Add<Cell>(cell).CellPrefabs = shapes.ToArray();
                return cell;
            });
            BorderCell = Engine.BuildAsset(() =>
            {
                GameObject cell = Obj("BorderCell", null);
                Add<BorderCell>(cell).CellPrefabs = new[] { borderStraight };
                return cell;
            });
            StepsSign = Engine.BuildAsset(() => BuildSign("StepsSign"));
            WaterSign = Engine.BuildAsset(() => BuildSign("WaterSign"));
            UnlockButton = Engine.BuildAsset(BuildUnlockButton);
            // The environment is registered under the resource path for chapter 0, level 0.
            Engine.RegisterAsset("Levels_environments/level_0_0", Engine.BuildAsset(() => BuildEnvironment(waterfall)));
        }

        /// <summary>
        /// These are the open sides before any turn: a straight is N+S, a corner is N+E and a tee
        /// is N+E+S.
        /// </summary>
        private static ModuleConnectorType[] Sides(ShapeTypeEnum type)
        {
            switch (type)
            {
                case ShapeTypeEnum.Corner:
                case ShapeTypeEnum.CornerFixed:
                    return new[] { ModuleConnectorType.North, ModuleConnectorType.East };
                case ShapeTypeEnum.Tee:
                case ShapeTypeEnum.TeeFixed:
                    return new[] { ModuleConnectorType.North, ModuleConnectorType.East, ModuleConnectorType.South };
                default:
                    return new[] { ModuleConnectorType.North, ModuleConnectorType.South };
            }
        }

        /// <summary>
        /// Each offset is half a unit from the centre, so a connector sits on the edge of a
        /// one-unit cell. North is +z, and the default is West.
        /// </summary>
        private static Vector3 SideOffset(ModuleConnectorType side)
        {
            switch (side)
            {
                case ModuleConnectorType.North: return new Vector3(0, 0, 0.5f);
                case ModuleConnectorType.East: return new Vector3(0.5f, 0, 0);
                case ModuleConnectorType.South: return new Vector3(0, 0, -0.5f);
                default: return new Vector3(-0.5f, 0, 0);
            }
        }

        /// <summary>
        /// Shape → child 0 (the part that turns) → the aqueduct mesh and the water object, which holds
        /// a connector on each open side and the water mesh: a vertex at each connector and one at
        /// the centre.
        /// </summary>
        private static GameObject BuildShape(ShapeTypeEnum type, bool border, Waterfall waterfall, AnimationClip rotate)
        {
            GameObject root = Obj((border ? "Border" : string.Empty) + type, null);
            AbstractShape shape = border ? (AbstractShape)Add<BorderShape>(root) : Add<global::Shape>(root);
            shape.ShapeType = type;
            GameObject pivot = Obj("Pivot", root);
            GameObject aqueduct = Obj("Aqueduct", pivot, typeof(MeshFilter), typeof(MeshRenderer));
            aqueduct.GetComponent<MeshFilter>().sharedMesh = Mesh("aqueduct " + type);
            GameObject water = Obj("Water", pivot);
            WaterFilling filling = Add<WaterFilling>(water);
            filling.waterfallPrefab = waterfall;

            // This array is indexed by the side's enum value. Closed sides keep a null slot.
            ModuleConnector[] connectors = new ModuleConnector[4];
            List<Vector3> vertices = new List<Vector3>();
            foreach (ModuleConnectorType side in Sides(type))
            {
                ModuleConnector connector = Add<ModuleConnector>(Obj(side.ToString(), water));
                connector.type = side;
                connector.transform.localPosition = SideOffset(side);
                connectors[(int)side] = connector;
                vertices.Add(SideOffset(side));
            }
            // The centre vertex comes last, so a straight or corner has 3 water vertices and a tee
            // has 4.
            vertices.Add(Vector3.zero);

            GameObject waterMesh = Obj("WaterMesh", water, typeof(MeshFilter), typeof(MeshRenderer), typeof(WaterFillingAnimationsEventsHandler));
            waterMesh.GetComponent<MeshFilter>().sharedMesh = Mesh("water " + type, vertices.ToArray());
            // The water starts hidden. PrintBoard reports "~" only once this renderer is on.
            waterMesh.GetComponent<MeshRenderer>().enabled = false;
            ModuleWaterMeshAnim anim = Add<ModuleWaterMeshAnim>(waterMesh);
            anim.moduleConnectors = connectors;
            shape.RefWaterAnim = anim;
            shape.waterFilling = filling;

            // Only turnable pieces get the mesh filter, the rotate clip and a collider. Border
            // pieces and environment aqueducts get none of these.
            if (shape is global::Shape turnable)
            {
                turnable.meshFilter = aqueduct.GetComponent<MeshFilter>();
                Add<Animation>(root).clip = rotate;
                Add<BoxCollider>(root);
            }
            return root;
        }

        private static GameObject BuildWaterfall()
        {
            GameObject root = Obj("Waterfall", null);
            GameObject stream = Obj("Stream", root, typeof(MeshFilter), typeof(MeshRenderer));
            // The waterfall mesh is one triangle, 0.4 wide at the top and falling 1 unit.
            stream.GetComponent<MeshFilter>().sharedMesh = Mesh("waterfall", new Vector3(-0.2f, 0, 0), new Vector3(0.2f, 0, 0), new Vector3(0, -1, 0));
            // The waterfall stays off until it runs. PrintBoard's "v" reads this renderer.
            stream.GetComponent<MeshRenderer>().enabled = false;
            GameObject splash = Obj("Splash", root, typeof(ParticleSystem));
            Waterfall waterfall = Add<Waterfall>(root);
            waterfall.meshFilter = stream.GetComponent<MeshFilter>();
            waterfall.particleSystem = splash.GetComponent<ParticleSystem>();
            return root;
        }

        private static GameObject BuildSign(string name)
        {
            GameObject sign = Obj(name, null, typeof(SpriteRenderer));
            sign.GetComponent<SpriteRenderer>().sprite = Sprite(name);
            GameObject counter = Obj("Counter", sign, typeof(TextMesh), typeof(MeshRenderer));
            GameModeIndicator indicator = Add<GameModeIndicator>(sign);
            // These members are named by strings, so renaming them in GameModeIndicator is not
            // caught at compile time.
            Set(indicator, "animObject", counter.transform);
            Set(indicator, "counter", counter.GetComponent<TextMesh>());
            return sign;
        }

        /// <summary>
        /// Hidden until the no-ads button shows the row: renderers and collider start off.
        /// </summary>
        private static GameObject BuildUnlockButton()
        {
            GameObject button = Obj("Unlock", null, typeof(SpriteRenderer), typeof(BoxCollider));
            button.GetComponent<SpriteRenderer>().sprite = Sprite("unlock");
            // The sprite, the collider and the price below all start off, so the button neither
            // shows nor takes taps.
            button.GetComponent<SpriteRenderer>().enabled = false;
            button.GetComponent<BoxCollider>().enabled = false;
            Obj("Pressed", button, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
            GameObject price = Obj("Price", button, typeof(TextMesh), typeof(MeshRenderer), typeof(AnimatableObject));
            price.GetComponent<MeshRenderer>().enabled = false;
            Set(Add<UnlockPurchaseButton>(button), "priceText", price.GetComponent<TextMesh>());
            Add<AnimatableObject>(button);
            return button;
        }

        /// <summary>
        /// Chapter 0, level 0: two decorative aqueducts (one empty, one full from the start), a
        /// watermill, a sheep, rocks combined into one mesh, a bridge with its bleed, a river and a
        /// flag that waves on a win. It stands away from the board.
        /// </summary>
        private static GameObject BuildEnvironment(Waterfall waterfall)
        {
            GameObject root = Obj("level_0_0", null);
            // z 6 keeps the environment clear of the board.
            root.transform.localPosition = new Vector3(0, 0, 6);

            // Border pieces are used here, so these aqueducts cannot be turned.
            GameObject aqueduct = BuildShape(ShapeTypeEnum.Straight, true, waterfall, null);
            aqueduct.name = "Aqueduct";
            aqueduct.transform.SetParent(root.transform, false);
            Add<AqueductEnvironment>(aqueduct);
            GameObject fullAqueduct = BuildShape(ShapeTypeEnum.Straight, true, waterfall, null);
            fullAqueduct.name = "Full aqueduct";
            fullAqueduct.transform.SetParent(root.transform, false);
            fullAqueduct.transform.localPosition = new Vector3(3, 0, 0);
            // isIn marks this aqueduct as full from the start.
            Set(Add<AqueductEnvironment>(fullAqueduct), "isIn", true);

            GameObject mill = Obj("Watermill", root, typeof(Watermill), typeof(WaterMillSound));
            mill.transform.localPosition = new Vector3(-3, 0, 0);

            GameObject sheep = Obj("Sheep", root, typeof(Animator));
            sheep.transform.localPosition = new Vector3(-2, 0, 2);
            Animator animator = sheep.GetComponent<Animator>();
            // Each frame the sheep moves 0.5 × frame time along its local up. At 60 frames of 1/60
            // s, that is 0.5 units per second.
            animator.AddTriggerClip("move", Clip("walk", 1, (go, t) => go.transform.localPosition += go.transform.up * (0.5f * Engine.FrameTime)));
            animator.AddTriggerClip("stop", Clip("graze", 1, null));
            Set(Add<SheepBehaviour>(sheep), "canWalk", true);

            Material stone = Material("stone");
            GameObject rocks = Obj("Rocks", root, typeof(MeshFilter), typeof(MeshRenderer));
            rocks.GetComponent<MeshRenderer>().sharedMaterial = stone;
            // Both rocks are static and share the stone material with their parent, which gives
            // MeshOptimizer meshes it can merge.
            for (int i = 0; i < 2; i++)
            {
                GameObject rock = Obj("Rock " + (i + 1), rocks, typeof(MeshFilter), typeof(MeshRenderer));
                rock.isStatic = true;
                rock.transform.localPosition = new Vector3(i, 0, 0);
                rock.GetComponent<MeshFilter>().sharedMesh = Mesh("rock", Vector3.zero, Vector3.right, Vector3.forward);
                rock.GetComponent<MeshRenderer>().sharedMaterial = stone;
            }
            // The optimizer is added after the rocks exist, so it finds both children.
            Add<MeshOptimizer>(rocks);

            GameObject bridge = Obj("Bridge", root, typeof(MeshRenderer));
            bridge.GetComponent<MeshRenderer>().sharedMaterial = Material("aqueduct stone");
            AqueductMaterialAdjuster adjuster = Add<AqueductMaterialAdjuster>(bridge);
            Set(adjuster, "bottomBleedColor", new Color(0.2f, 0.4f, 0.3f, 1));
            Set(adjuster, "bottomBleed", new Vector3(0, 0.3f, 0));

            Material riverWater = Material("river");
            riverWater.SetVector("WaveSpeed", new Vector4(9, 4.5f, -8, -3.5f));
            riverWater.SetFloat("_WaveScale", 0.1f);
            GameObject river = Obj("River", root, typeof(MeshRenderer), typeof(WaterBasic));
            river.GetComponent<MeshRenderer>().sharedMaterial = riverWater;

            GameObject flag = Obj("Flag", root);
            Add<Animation>(flag).clip = Clip("wave", 2, (go, t) => go.transform.localEulerAngles = new Vector3(0, 0, 20 * t));
            // The flag's Animation is passed to the environment script so it can play it on a win.
            Set(Add<LevelEnvironmentScript>(root), "animations", new[] { flag.GetComponent<Animation>() });
            return root;
        }
    }
}
