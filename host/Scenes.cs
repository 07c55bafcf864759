using System;
using Buttons;
using UnityEngine;
using UnityEngine.UI;
using Utilits;
using static Host.Compose;

namespace Host
{
    /// <summary>
    /// The scenes that the project would hold as engine files: Main [0], Menu [1], LevelScene [2]
    /// and the generation room demoscene [3], composed as the editor would have left them.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// The board view sits one unit further south than the menu view, at the same height.
        /// </summary>
        public static readonly Vector3 MenuCamera = new Vector3(0, 10, 0);
        public static readonly Vector3 BoardCamera = new Vector3(0, 10, -1);

        private static Prefabs prefabs;

        /// <summary>
        /// A new start of the game on a data folder: the scenes are registered and the first one is
        /// loaded (Main, or the generation room with the level it names).
        /// </summary>
        public static void Boot(string dataPath, string firstScene = "Main", string generationLevel = "Level_0_1")
        {
            // The engine is reset before anything else, so assets and scenes from an earlier boot
            // are dropped. Prefabs must then be built against the fresh engine.
            Engine.Reset(dataPath);
            // The scene builders read this shared field, so Boot must run before any of them.
            prefabs = new Prefabs();
            Engine.RegisterScene("Main", BuildMain);
            Engine.RegisterScene(Tags.SCENE_MENU, BuildMenu);
            // The lambda drops the BoardManager that BuildLevel returns.
            Engine.RegisterScene(Tags.SCENE_GAME, () => BuildLevel());
            // The generation level is captured for this boot only.
            Engine.RegisterScene(Tags.SCENE_GENERATION_ROOM, () => BuildGenerationRoom(generationLevel));
            Engine.RegisterAsset("Music/main", Sound("main"));
            Engine.Boot(firstScene);
        }

        private static StyleScriptableObject Style
        {
            // The style is loaded from Resources on every access.
            get { return Resources.Load<StyleScriptableObject>("Style"); }
        }

        private static void BuildMain()
        {
            BuildManagers(true);
            GameObject fader = Ui("Fader", null, typeof(CanvasGroup), typeof(Image));
            fader.GetComponent<Image>().color = Color.black;
            // The scene controller fades through this canvas group over a black image.
            Add<SceneController>(Obj("SceneController", null)).FaderCanvasGroup = fader.GetComponent<CanvasGroup>();
        }

        /// <summary>
        /// Main's managers; the generation room has them too, with the sound manager left off (it
        /// waits for a scene controller that the room has not).
        /// </summary>
        private static void BuildManagers(bool soundOn)
        {
            GameObject camera = Obj("Main Camera", null, typeof(Camera));
            // The tag lets Camera.main find this camera, which PrintTexts uses.
            camera.tag = "MainCamera";
            camera.transform.position = MenuCamera;
            CameraMan cameraMan = Add<CameraMan>(camera);
            Set(cameraMan, "menuPosition", MenuCamera);
            Set(cameraMan, "boardPosition", BoardCamera);
            Set(cameraMan, "noAdsButtonsOffset", new Vector3(0, -2, -4));

            Obj("Clouds", null, typeof(ParticleSystem), typeof(CloudsParticles));
            Obj("SaveManager", null, typeof(SaveManager));
            LevelLoader loader = Add<LevelLoader>(Obj("LevelLoader", null));
            loader.chaptersScriptableObj = Resources.Load<ChaptersScriptableObject>("Chapters");
            Set(loader, "delayBeforeLoad", 0.5f);

            GameObject sound = Obj("SoundManager", null);
            SoundManager soundManager = Add<SoundManager>(sound);
            // The generation room passes false, because it has no scene controller for the sound
            // manager to wait on.
            soundManager.enabled = soundOn;
            // Each name is used both for the child object and for the sound manager member it
            // fills.
            foreach (string source in new[] { "EfxSource", "MusicSource", "AqueductsSource", "WaterStreamSource", "WaterFallSource", "WaterMillSource", "OtherSource" })
                Set(soundManager, source, Obj(source, sound, typeof(AudioSource)).GetComponent<AudioSource>());
            soundManager.AqueductTapClips = new[] { Sound("tap 1"), Sound("tap 2") };
            soundManager.AqFinishRotateSound = Sound("rotate end");
            soundManager.StarClips = new[] { Sound("star 1"), Sound("star 2"), Sound("star 3") };
            soundManager.WaterStreamClip = Sound("water stream");
            soundManager.WaterFallClip = Sound("waterfall");
            soundManager.WaterMillClip = Sound("watermill");
            soundManager.WinGameClip = Sound("win");
            soundManager.WindShrtClip = Sound("wind");
            soundManager.GameMusic = Sound("game music");

            Obj("PowerManager", null, typeof(PowerManager));
            Obj("ReleaseManager", null, typeof(ReleaseManager));
            Add<global::Style>(Obj("Style", null)).style = Style;
            Obj("AnimUtils", null, typeof(AnimUtils));
            Obj("PurchaseManager", null, typeof(PurchaseManager));
            GameObject firebase = Obj("Firebase", null, typeof(FirebaseRemoteControlInit), typeof(FirebaseAnalyticsInit));
            Add<AdManager>(Obj("AdManager", null)).FirebaseRC = firebase.GetComponent<FirebaseRemoteControlInit>();
        }

        private static string Roman(int number)
        {
            // The number is zero-based, so 0 gives I. Seven or more chapters would run past the
            // table and throw.
            return new[] { "I", "II", "III", "IV", "V", "VI" }[number];
        }

        private static T Button3D<T>(string name, GameObject parent, string sprite) where T : UI.Button3D
        {
            GameObject button = Obj(name, parent, typeof(SpriteRenderer), typeof(BoxCollider));
            button.GetComponent<SpriteRenderer>().sprite = Sprite(sprite);
            // Pressed must stay child 0, because PrintTexts reads a level button's stars from
            // child 1.
            Obj("Pressed", button, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
            return Add<T>(button);
        }

        /// <summary>
        /// The chapter map: a chapter per chapter in the data on a strip that scrolls, the chapter
        /// indicators (on a holder scaled up), the arrows, and the menu's buttons. The unlock buttons
        /// stand alone, off until Chapters places them.
        /// </summary>
        private static void BuildMenu()
        {
            ChaptersScriptableObject data = Resources.Load<ChaptersScriptableObject>("Chapters");
            GameObject menu = Obj("Menu", null);
            GameObject selectorObject = Obj("ChapterSelector", menu);
            ChapterSelector selector = Add<ChapterSelector>(selectorObject);
            Chapters chapters = Add<Chapters>(selectorObject);
            selector.easeCurve = Ease();
            selector.scrollable = Obj("Scrollable", selectorObject).transform;
            chapters.chapterSelector = selector;
            Set(chapters, "totalChaptersCount", data.Chapters.Count);

            for (int c = 0; c < data.Chapters.Count; c++)
            {
                int levelsCount = data.Chapters[c].levelsCount;
                GameObject chapterObject = Obj("Chapter " + (c + 1), selector.scrollable.gameObject);
                // Chapters are spaced along x by the selector's distanceBetweenChapters.
                chapterObject.transform.localPosition = new Vector3(selector.distanceBetweenChapters * c, 0, 0);
                Chapter chapter = Add<Chapter>(chapterObject);
                chapter.chapterNumber = c;
                chapter.lines = new[] { Sprite("line"), Sprite("line passed") };
                GameObject levels = Obj("Levels", chapterObject);
                GameObject lines = Obj("Lines", chapterObject);
                // There is one line between each pair of neighbouring levels. A chapter with no
                // levels would throw here.
                chapter.lineRenderers = new SpriteRenderer[levelsCount - 1];
                for (int l = 0; l < levelsCount; l++)
                {
                    MenuLevelButton button = Button3D<MenuLevelButton>("Level " + (c + 1) + "-" + (l + 1), levels, (l + 1) + " locked");
                    // Levels are centred on the chapter. For 5 levels, x is -4, -2, 0, 2 and 4.
                    button.transform.localPosition = new Vector3(2 * l - levelsCount + 1, 0, 0);
                    // Stars is created right after Pressed, so it becomes child 1.
                    Obj("Stars", button.gameObject, typeof(SpriteRenderer));
                    button.levelNumber = l;
                    button.starsSprites = new[] { Sprite("1 star"), Sprite("2 stars"), Sprite("3 stars") };
                    if (l > 0)
                        chapter.lineRenderers[l - 1] = Obj("Line " + l, lines, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                }
                Obj("top", chapterObject, typeof(MeshFilter), typeof(MeshRenderer));
                Obj("bottom", chapterObject, typeof(MeshFilter), typeof(MeshRenderer));
            }

            GameObject holder = Obj("Indicators", selectorObject);
            holder.transform.localPosition = new Vector3(0, 0, -4);
            // The holder is scaled by 2, so the 0.5 spacing below becomes 1 unit in the world.
            holder.transform.localScale = new Vector3(2, 2, 2);
            GameObject strip = Obj("ChapterIndicators", holder);
            ChapterIndicators indicators = Add<ChapterIndicators>(strip);
            indicators.easeCurve = Ease();
            Transform[] marks = new Transform[data.Chapters.Count];
            for (int c = 0; c < marks.Length; c++)
            {
                GameObject mark = Obj("Indicator " + (c + 1), strip);
                mark.transform.localPosition = new Vector3(0.5f * c, 0, 0);
                TextMesh normal = Obj("Normal", mark, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
                normal.text = Roman(c);
                normal.color = Style.button3DDisabled;
                TextMesh selected = Obj("Selected", mark, typeof(TextMesh), typeof(MeshRenderer)).GetComponent<TextMesh>();
                selected.text = Roman(c);
                // The selected numeral starts fully transparent, and the normal one starts in the
                // disabled colour.
                selected.color = new Color(1, 1, 1, 0);
                marks[c] = mark.transform;
            }
            Set(indicators, "indicators", marks);

            foreach (ChapterButton.ChapterButtonType type in new[] { ChapterButton.ChapterButtonType.Prev, ChapterButton.ChapterButtonType.Next })
            {
                ChapterButton arrow = Button3D<ChapterButton>(type.ToString(), selectorObject, "arrow");
                // Each arrow is placed at its enum value times 5 along x.
                arrow.transform.localPosition = new Vector3((int)type * 5, 0, 0);
                arrow.chapterSelector = selector;
                arrow.buttonType = type;
            }

            UnlockButtons unlockButtons = Add<UnlockButtons>(Obj("UnlockButtons", null));
            // The unlock row starts inactive, so Find and the text listing skip it until it is
            // shown.
            unlockButtons.gameObject.SetActive(false);
            GameObject description = Obj("Description", unlockButtons.gameObject, typeof(TextMesh), typeof(MeshRenderer), typeof(LocalizedTextMesh), typeof(AnimatableObject));
            description.GetComponent<LocalizedTextMesh>().localizedKey = "UnlockAll";
            description.GetComponent<MeshRenderer>().enabled = false;
            description.transform.localPosition = new Vector3(0, 0, 1);
            unlockButtons.chaptersScript = chapters;
            Set(unlockButtons, "payButtonPrefab", prefabs.UnlockButton.GetComponent<Stores.UnlockPurchaseButton>());
            Set(unlockButtons, "payButtonContainer", Obj("Buttons", unlockButtons.gameObject).transform);
            Set(unlockButtons, "unlockDescription", description.GetComponent<LocalizedTextMesh>());
            Set(chapters, "unlockButtons", unlockButtons.gameObject);

            NoAdsButton noAds = Button3D<NoAdsButton>("NoAds", menu, "no ads");
            noAds.transform.localPosition = new Vector3(-3, 0, -6);
            Add<AnimatableObject>(noAds.gameObject);
            // The no-ads button and the unlock row refer to each other.
            Set(noAds, "unlockButtons", unlockButtons);
            Set(unlockButtons, "noAdsButton", noAds);
            MusicButton music = Button3D<MusicButton>("Music", menu, "sound on");
            music.sprites = new[] { Sprite("sound on"), Sprite("sound on pressed"), Sprite("sound off"), Sprite("sound off pressed") };
            Button3D<RateButton>("Rate", menu, "rate").transform.localPosition = new Vector3(3, 0, -6);
            Button3D<RestorePurchasesButton>("Restore", menu, "restore purchases").transform.localPosition = new Vector3(0, 0, -7);
            Obj("Sun", menu, typeof(Light));
        }

        /// <summary>
        /// The level: managers, the board, the mode signs, the tutorial, the dust, the back button and
        /// the game over dialog.
        /// </summary>
        private static BoardManager BuildLevel()
        {
            GameManager gameManager = Add<GameManager>(Obj("GameManager", null));
            BoardManager board = Add<BoardManager>(Obj("BoardManager", null));
            board.cellPrefab = prefabs.Cell;
            board.borderCellPrefab = prefabs.BorderCell;
            GameModeManager modes = Add<GameModeManager>(Obj("GameModeManager", null));
            ConnectionManager connections = Add<ConnectionManager>(Obj("ConnectionManager", null));
            GameModeSigns signs = Add<GameModeSigns>(Obj("GameModeSigns", null));
            signs.transform.position = new Vector3(0, 0, 3);
            Set(signs, "stepsSignPrefab", prefabs.StepsSign);
            Set(signs, "waterSignPrefab", prefabs.WaterSign);
            Obj("TutorialManager", null, typeof(TutorialManager));
            GameObject dust = Obj("Dust", null, typeof(ParticleSystem), typeof(AfterRotateDust));
            Set(connections, "afterRotateDust", dust.GetComponent<AfterRotateDust>());

            GameObject canvas = Ui("Canvas", null);
            GameObject back = UiButton("Back", canvas);
            Add<BackButton>(back);
            GameUI gameUI = Add<GameUI>(back);
            back.GetComponent<Button>().onClick.AddListener(gameUI.OnClickBackToMesh);

            GameObject dialogObject = Ui("GameOverDialog", canvas, typeof(CanvasGroup), typeof(Animator));
            // The dialog starts transparent, so Shows hides its texts until the show clip raises
            // the alpha.
            dialogObject.GetComponent<CanvasGroup>().alpha = 0;
            Animator animator = dialogObject.GetComponent<Animator>();
            // The show clip fades alpha from 0 to 1 over 0.5 seconds and names ShowAnimEnd.
            animator.AddTriggerClip("show", Clip("show", 0.5f, (go, t) => go.GetComponent<CanvasGroup>().alpha = t, "ShowAnimEnd"));
            animator.AddTriggerClip("hide", Clip("hide", 0.5f, (go, t) => go.GetComponent<CanvasGroup>().alpha = 1 - t));
            GameOverDialog dialog = Add<GameOverDialog>(dialogObject);
            dialog.gameManager = gameManager;
            GameObject stars = Ui("Stars", dialogObject);
            AudioClipEnum[] starSounds = { AudioClipEnum.FirstStar, AudioClipEnum.SecondStar, AudioClipEnum.ThirdStar };
            for (int i = 0; i < 3; i++)
            {
                GameObject star = Ui("Star " + (i + 1), stars, typeof(Image));
                star.GetComponent<Image>().enabled = false;
                // Stars 1 to 3 play the first, second and third star sounds.
                Add<Star>(star).StarNumber = starSounds[i];
            }
            Set(dialog, "starsBg", stars);
            Set(dialog, "title", Ui("Title", dialogObject, typeof(Text)).GetComponent<Text>());
            Set(dialog, "chapterAndLevel", Ui("ChapterAndLevel", dialogObject, typeof(Text)).GetComponent<Text>());
            Button restart = UiButton("Restart", dialogObject).GetComponent<Button>();
            // The handler is given the button that was clicked.
            restart.onClick.AddListener(() => dialog.OnClickRestart(restart));
            Button next = UiButton("Continue", dialogObject).GetComponent<Button>();
            next.onClick.AddListener(() => dialog.OnClickContinue(next));
            // Both buttons start unable to take clicks.
            restart.interactable = next.interactable = false;

            Set(gameManager, "_gameModeManager", modes);
            Set(gameManager, "gameOverDialog", dialog);
            gameManager.BoardScript = board;
            Set(modes, "gameOverDialog", dialog);
            return board;
        }

        private static GameObject UiButton(string name, GameObject parent)
        {
            GameObject button = Ui(name, parent, typeof(CanvasRenderer), typeof(Image), typeof(Button));
            Ui("Pressed", button, typeof(Image)).GetComponent<Image>().enabled = false;
            Add<ButtonUI>(button);
            return button;
        }

        /// <summary>
        /// The generation room: the level's objects and the managers the game calls there, without
        /// the scene controller, and the board built from BoardManager's level as the editor leaves it.
        /// </summary>
        private static void BuildGenerationRoom(string level)
        {
            BuildManagers(false);
            // The level is built after the managers, and the board is loaded only once its level
            // is set. A level name with no asset throws here.
            BoardManager board = BuildLevel();
            board.level = Resources.Load<LevelScriptableObject>(level) ?? throw new ArgumentException("no level " + level);
            board.LoadFromScriptableObj();
        }
    }
}
