// The host's part: the ingame scene (build index 2) and the stages' prefabs.
using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        // The ingame scene: camera, tower, game logic and UI, wired under an inactive root, then activated
        // (IngameManager.Awake starts the game).
        static void BuildIngame()
        {
            // The root stays inactive while everything is wired, so no script under it runs Awake
            // or OnEnable before its references are set; it is switched on only as the very last
            // step.
            GameObject root = Kit.Obj("Ingame", null, false);
            Transform r = root.transform;
            // Templates go under this inactive holder, so the effect, highlight and combo-score
            // objects placed here stay inactive in the hierarchy even after the root is switched
            // on.
            Transform prefabs = Kit.Obj("IngamePrefabs", r, false).transform;

            // MainCamera has already filled CurrCam, Blur and ColorEff, so Blur can be used at
            // once; the blur starts disabled.
            MainCameraCtrl cam = MainCamera(r);
            cam.Blur.enabled = false;
            cam.CameraBackHeight = 9;
            cam.CamY = 8f; cam.XAngle = 20f; cam.OrthoSize = 10f; cam.ShakeVal = 2f;

            // the tower: the floor turns with the landed blocks; the falling and the next block stay in front
            Transform world = Kit.Obj("World", r).transform;
            Transform floor = Kit.Obj("FloorTrans", world).transform;
            // The manager is created inactive and given every reference before it can wake; it is
            // switched on by hand only after all its parts exist.
            var gm = Kit.Obj("IngameManager", r, false, typeof(IngameManager)).GetComponent<IngameManager>();
            gm.FloorTrans = floor;
            gm.BlockTrans = Kit.Obj("BlockTrans", floor).transform;
            gm.DropBlockTrans = Kit.Obj("DropBlockTrans", world).transform;
            gm.NextBlockTrans = Kit.Obj("NextBlockTrans", world).transform;
            gm.DeadLine = Kit.Obj("DeadLine", world);
            // BlowEffect lives in the world, but the three blow objects it is given are the
            // inactive templates under IngamePrefabs; EffectTrans points at the BlowEffect's own
            // transform.
            gm.BlowFx = Kit.Add<BlowEffect>(world, "BlowEffect");
            gm.BlowFx.LineBlow = Kit.Obj("LineBlow", prefabs);
            gm.BlowFx.LineBlowSec = Kit.Obj("LineBlowSec", prefabs);
            gm.BlowFx.AllBlow = Kit.Obj("AllBlow", prefabs);
            gm.EffectTrans = gm.BlowFx.transform;
            gm.HighLightObject = Kit.Obj("HighLight", prefabs);
            gm.MainCam = cam;
            gm.DropAllBlockMode = true;
            gm.RotationSpeed = 15f;

            // The UI is built before the game parts; besides returning the UIManager,
            // BuildIngameUI also fills gm.tutorialObj.
            UIManager ui = BuildIngameUI(r, prefabs, gm);
            gm.UImanager = ui;

            // the game's parts, one object each, named after their class; they wake before IngameManager starts the game
            Transform t = Kit.Obj("Game", r).transform;
            gm.StateCtrl = Kit.Add<StateController>(t, "StateController");
            gm.AfterDrops = Kit.Add<AfterDrop>(t, "AfterDrop");
            gm.Matchlogics = Kit.Add<MatchLogic>(t, "MatchLogic");
            gm.DropBlocks = Kit.Add<DropBlock>(t, "DropBlock");
            gm.RotateBlocks = Kit.Add<RotateBlock>(t, "RotateBlock");
            gm.DestBlocks = Kit.Add<DestroyBlock>(t, "DestroyBlock");
            gm.PushBlocks = Kit.Add<PushUpBlock>(t, "PushUpBlock");
            gm.ScoreCtrl = Kit.Add<ScoreControl>(t, "ScoreControl");
            gm.AtkCtrl = Kit.Add<AttackControl>(t, "AttackControl");
            gm.MyHealth = Kit.Add<Health>(t, "Health");
            gm.missionCtrl = Kit.Add<MissionControl>(t, "MissionControl");
            gm.missionCtrl.missionData = LoadThemeMissions();
            // FreeMissionData is a ScriptableObject, which Kit.Wire never creates, so it is made
            // here and filled from Data/FreeMissionData.json; FromJsonOverwrite sets only the
            // fields the JSON names and leaves the rest at their defaults, and a missing file
            // makes ReadAllText throw.
            gm.missionCtrl.freeMissionData = ScriptableObject.CreateInstance<FreeMissionData>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(DataDir + "FreeMissionData.json"), gm.missionCtrl.freeMissionData);
            gm.missionCtrl.skyMaterial = new Material(Shader.Find("Skybox/Gradient"));
            gm.missionCtrl.bgChangeTime = 1f;
            // Wire runs after the hand-set fields because it fills only references that are still
            // empty, with new children of MissionControl named after the fields; it never touches
            // array fields, so missionData has to be set by hand.
            Kit.Wire(gm.missionCtrl);

            var touch = Kit.Add<DragAndClick>(r, "DragAndClick");
            // Drags and clicks are read through the scene's own camera.
            touch.TouchCamera = cam.CurrCam;

            // Moves the manager to the end of the root's children, after the UI, Game and
            // DragAndClick objects created after it; activating it only marks it active, since it
            // wakes only when the root itself is switched on on the next line.
            gm.transform.SetAsLastSibling();
            gm.gameObject.SetActive(true);
            root.SetActive(true);
        }

        static UIManager BuildIngameUI(Transform r, Transform prefabs, IngameManager gm)
        {
            // Created inactive and switched on only once its fields are set and wired; even then
            // it cannot wake before the ingame root is activated.
            var ui = Kit.Obj("UIManager", r, false, typeof(UIManager)).GetComponent<UIManager>();
            Transform u = ui.transform;

            // The combo-score template lives in the inactive prefab holder; Bonus and FxObj are
            // not set by hand but created by Wire, which is why they can be hidden right after it.
            var combo = Kit.Add<ComboScoreText>(prefabs, "ComboScore");
            Kit.Wire(combo);
            combo.Bonus.gameObject.SetActive(false);
            combo.FxObj.SetActive(false);
            ui.ComboScoreObj = combo.gameObject;
            ui.ComboTrans = Kit.Obj("ComboTrans", u).transform;

            // The drag area starts inactive, carrying a DragScreen, and is switched on only at the
            // end, after Wire.
            ui.DragArea = Kit.Obj("DragArea", u, false, typeof(DragScreen));
            ui.ScoreObj = Kit.Obj("ScoreObj", u);
            ui.ScoreText = Label(ui.ScoreObj.transform, "ScoreText", "0");
            ui.WaveText = Label(ui.ScoreObj.transform, "WaveText", "");
            ui.NextBlockScreenObj = Kit.Obj("NextBlockScreenObj", u);

            // hidden until the game shows them
            ui.Tutorial = Hidden(u, "Tutorial", "TUTORIAL: DRAG LEFT/RIGHT TO TURN THE TOWER, TAP TO DROP");
            // With null text Hidden makes no caption, so AttackObj's only text is the AttackText
            // added next.
            ui.AttackObj = Hidden(u, "AttackObj", null);
            ui.AttackText = Label(ui.AttackObj.transform, "AttackText", "");
            ui.AttackedObj = Hidden(u, "AttackedObj", null);
            Label(ui.AttackedObj.transform, "AttackedWarning", "WARNING: STONES COMING !");
            ui.ColorChangeObj = Hidden(u, "ColorChangeObj", "COLOR CHANGE !");
            ui.missionSuccessObj = Hidden(u, "missionSuccessObj", "MISSION CLEAR !");
            ui.PauseMenu = Hidden(u, "PauseMenu", "PAUSE");
            ui.DragGapText = Label(ui.PauseMenu.transform, "DragGapText", "");
            // The drag sensitivity slider runs from 0.1 to 2; no starting value is set here.
            ui.DragSenseSlider = Kit.Add<Slider>(ui.PauseMenu.transform, "DragSenseSlider");
            ui.DragSenseSlider.minValue = 0.1f;
            ui.DragSenseSlider.maxValue = 2f;
            ui.continueObj = Hidden(u, "continueObj", "CONTINUE ?");
            ui.continueTime = Kit.Add<Image>(ui.continueObj.transform, "continueTime");
            ui.ResurrectionWaitText = Label(ui.continueObj.transform, "ResurrectionWaitText", "");
            // WaveNoticeRoot is inactive while the WaveNotice under it is active and carries an
            // Animator, so the notice becomes active in the hierarchy as soon as its root is
            // switched on.
            ui.WaveNoticeText = Label(Kit.Obj("WaveNotice", Kit.Obj("WaveNoticeRoot", u, false).transform, true, typeof(Animator)).transform, "WaveNoticeText", "");

            // game over screen
            ui.GameOverBtn = Hidden(u, "GameOverBtn", null);
            Transform over = ui.GameOverBtn.transform;
            // The result texts are created inactive inside the hidden game-over object, so showing
            // GameOverBtn alone does not show them.
            ui.ResultText = Label(over, "ResultText", "", false);
            ui.PlayerScoreText = Label(over, "PlayerScoreText", "", false);
            ui.MyFeeText = Label(over, "MyFeeText", "", false);
            ui.GameOverScoreText = Label(over, "GameOverScoreText", "", false);
            ui.PlayerScoreObj = Hidden(over, "PlayerScoreObj", null);
            ui.PlayerDiaObj = Hidden(over, "PlayerDiaObj", null);
            ui.PlayerDiaText = Label(ui.PlayerDiaObj.transform, "PlayerDiaText", "");
            // Only DiamondText is kept; its hidden DiamondObj parent is reached through the
            // label's transform.
            ui.DiamondText = Label(Hidden(over, "DiamondObj", null).transform, "DiamondText", "");
            ui.BackToLobbyBtn = Hidden(u, "BackToLobbyBtn", "BACK TO LOBBY");
            ui.RewardAdBtn = Hidden(u, "RewardAdBtn", null);
            ui.OnRewardAdText = Label(ui.RewardAdBtn.transform, "OnRewardAdText", "");
            // Of the two reward-ad texts, the On text starts active and the Off text inactive.
            ui.OffRewardAdText = Label(ui.RewardAdBtn.transform, "OffRewardAdText", "", false);
            ui.LeaderBoardBtn = Hidden(u, "LeaderBoardBtn", "LEADERBOARD");

            // the player's profile and health / time bar
            ui.MyInfoObj = Kit.Obj("MyInfoObj", u);
            Transform profile = Kit.Obj("Profile", ui.MyInfoObj.transform).transform;
            ui.MyImage = Kit.Add<Image>(profile, "MyImage");
            Kit.Obj("FX", profile, false);
            ui.MyID = Label(ui.MyInfoObj.transform, "MyID", "");
            ui.MyHealthObj = Kit.Obj("MyHealthObj", u);
            Transform bar = ui.MyHealthObj.transform;
            ui.MyHealthBack = Kit.Add<Image>(bar, "MyHealthBack");
            ui.MyHealth = Kit.Add<Image>(bar, "MyHealth");
            ui.MyHealthWarning = Kit.Add<Image>(bar, "MyHealthWarning");
            // The damage backdrop starts inactive, unlike the other three bar images.
            ui.MyDamageBack = Kit.Add<Image>(bar, "MyDamageBack", false);
            ui.MyHealthText = Label(bar, "MyHealthText", "");

            // the wave's missions: the score mission first, then the others
            var list = Kit.Add<MissionList>(u, "MissionList");
            list.waveText = Label(list.transform, "MissionWaveText", "");
            list.riseTime = 0.3f;
            // Kit.Wire skips arrays, so the four items and everything in them are built by hand.
            list.items = new MissionItem[4];
            for (int i = 0; i < list.items.Length; i++)
            {
                // Each item, Mission1 to Mission4, starts inactive with a CanvasGroup beside its
                // MissionItem; clearMark and timeIcon start inactive too.
                var item = Kit.Obj("Mission" + (i + 1), list.transform, false, typeof(CanvasGroup), typeof(MissionItem)).GetComponent<MissionItem>();
                Transform it = item.transform;
                item.title = Label(it, "Mission" + (i + 1) + "Title", "");
                item.clearMark = Kit.Add<Image>(it, "clearMark", false);
                item.timeBar = Kit.Add<Image>(it, "timeBar");
                item.blockIcon = Kit.Add<Image>(Kit.Obj("BlockIconBox", it).transform, "blockIcon");
                item.timeIcon = Kit.Obj("timeIcon", it, false);
                item.oneshotText = Label(it, "Mission" + (i + 1) + "OneShot", "");
                item.comboText = Label(Kit.Obj("ComboBox", it).transform, "Mission" + (i + 1) + "Combo", "");
                list.items[i] = item;
            }
            ui.missionList = list;

            // The hint starts inactive and is the only entry of the manager's tutorialObj array.
            var hint = Kit.Obj("TutorialHint", u, false);
            Label(hint.transform, "TutorialHintText", "DRAG TO TURN, TAP TO DROP, TAP THE BLOCK TO TURN ITS COLOURS");
            gm.tutorialObj = new[] { hint };

            // Wire runs last, so it only creates the UI references left empty by the hand-set
            // fields above.
            Kit.Wire(ui);
            ui.gameObject.SetActive(true);
            // The drag area is switched on after Wire; it becomes active in the hierarchy only
            // once the root is.
            ui.DragArea.SetActive(true);
            return ui;
        }

        /// <summary>
        /// Adds a Text child with the given content; passing active as false gives a label that
        /// starts hidden.
        /// </summary>
        static Text Label(Transform parent, string name, string text, bool active = true)
        {
            Text label = Kit.Add<Text>(parent, name, active);
            label.text = text;
            return label;
        }

        /// <summary>
        /// Makes an inactive object whose optional caption is a child Text named after it plus
        /// Label, so continueObj gets continueObjLabel.
        /// </summary>
        static GameObject Hidden(Transform parent, string name, string text)
        {
            GameObject go = Kit.Obj(name, parent, false);
            if (text != null) Label(go.transform, name + "Label", text);
            return go;
        }

        /// <summary>
        /// Data files are read from a Data folder beside the running app.
        /// </summary>
        static string DataDir => AppContext.BaseDirectory + "Data/";

        // One ThemeMissionData per index stageNum * 4 + chapter (Data/ThemeMissionData.json holds them in order).
        static ThemeMissionData[] LoadThemeMissions()
        {
            // Each array entry is turned back into JSON text and poured into a fresh
            // ThemeMissionData; the array's length sets how many themes exist.
            var entries = Newtonsoft.Json.Linq.JArray.Parse(File.ReadAllText(DataDir + "ThemeMissionData.json"));
            var themes = new ThemeMissionData[entries.Count];
            for (int i = 0; i < themes.Length; i++)
            {
                themes[i] = ScriptableObject.CreateInstance<ThemeMissionData>();
                // Four chapters per stage: index 5 gives 5 / 4 + 1 = 2 and 5 % 4 + 1 = 2, so
                // Theme2-2.
                themes[i].name = "Theme" + (i / 4 + 1) + "-" + (i % 4 + 1);
                JsonUtility.FromJsonOverwrite(entries[i].ToString(), themes[i]);
                // blockIcon is rebuilt after the JSON is read, with one sprite per colour below
                // NONE, each named after its colour, so whatever the JSON held for it is replaced.
                themes[i].blockIcon = new Sprite[(int)Block.COLOR.NONE];
                for (int c = 0; c < themes[i].blockIcon.Length; c++) themes[i].blockIcon[c] = new Sprite { name = ((Block.COLOR)c).ToString() };
            }
            return themes;
        }

        // The field, top row first: one letter a colour (landed upper case, the falling block lower case), '.' empty.
        public static string ShowField()
        {
            // With no manager or no field yet, the result is an empty string.
            IngameManager gm = UnityEngine.Object.FindObjectOfType<IngameManager>();
            if (gm == null || gm.Field == null) return "";
            char[,] cells = new char[gm.Width, gm.Height];
            // Printing starts at least at the limit row and rises to the highest filled cell; with
            // LimitHeight 12 and a block at y 14, rows 14 down to 0 are printed.
            int top = gm.LimitHeight - 1;
            for (int x = 0; x < gm.Width; x++)
                for (int y = 0; y < gm.Height; y++)
                {
                    BlockField f = gm.Field[x, y];
                    cells[x, y] = f.IsEmpty ? '.' : Letter(f.BlockColor);
                    if (!f.IsEmpty) top = Math.Max(top, y);
                }
            StateController.STATE state = gm.StateCtrl.CurrentState;
            // The current block counts as falling only while the state timer runs or the state is
            // SLOW_ROTATE.
            bool falling = gm.CurrentBlock != null && (gm.StateCtrl.IsRunTimer() || state == StateController.STATE.SLOW_ROTATE);
            if (falling)
                foreach (BlockField f in gm.CurrentBlock.BlockFieldInfo)
                    if (f.X >= 0 && f.X < gm.Width && f.Y >= 0 && f.Y < gm.Height && cells[f.X, f.Y] == '.')
                    {
                        cells[f.X, f.Y] = char.ToLowerInvariant(Letter(f.BlockColor));
                        top = Math.Max(top, f.Y);
                    }
            var text = new StringBuilder();
            // The score is printed times ten, matching the score mission text.
            text.AppendLine("field: " + state + ", drop column " + gm.DropBlocks.DropPointX + ", score " + gm.ScoreCtrl.Score * 10);
            for (int y = top; y >= 0; y--)
            {
                // Each row carries a two-digit number; the limit row is marked with '|' instead of
                // a space, as in 11|RRB.. when LimitHeight is 12.
                text.Append(y.ToString("00")).Append(y == gm.LimitHeight - 1 ? '|' : ' ');
                for (int x = 0; x < gm.Width; x++) text.Append(cells[x, y]);
                text.AppendLine();
            }
            // Missions are listed only outside free mode.
            if (!gm.FreeMode)
            {
                // the missions' icons are blank art: their colours and targets in words
                text.Append("missions (wave " + gm.CurStageCount + "/" + gm.missionCtrl.GetMaxStage() + "):");
                foreach (Mission m in gm.missionCtrl.GetMissionList()) text.Append(" [" + MissionWords(m) + (m.clear ? " ok" : "") + "]");
                if (gm.missionCtrl.onStoneMission) text.Append(" [stone mix]");
                text.AppendLine();
            }
            if (gm.NextBlock != null)
            {
                text.Append("next: ");
                // The next block shows only its colours, in BlockFieldInfo order and all upper
                // case, with no positions.
                foreach (BlockField f in gm.NextBlock.BlockFieldInfo) text.Append(Letter(f.BlockColor));
                text.AppendLine();
            }
            return text.ToString();
        }

        /// <summary>
        /// SCORE's checker and count are scaled by ten like the field's score, so checker 25 and
        /// count 100 give score 250/1000; COMBO shows count minus one; any type not named here
        /// falls to the last arm.
        /// </summary>
        static string MissionWords(Mission m) => m.type switch
        {
            Mission.MISSION_TYPE.SCORE => "score " + m.checker * 10 + "/" + m.count * 10,
            Mission.MISSION_TYPE.COLOR_DEST => "destroy " + m.color + " " + m.checker + "/" + m.count,
            Mission.MISSION_TYPE.COMBO => "combo " + (m.count - 1),
            Mission.MISSION_TYPE.TIME_ATTACK => "time attack " + m.time + "s",
            _ => m.count + " " + m.color + " at once " + m.checker + "/" + m.time,
        };

        /// <summary>
        /// BLACK is K because B is taken by BLUE; any other value, such as NONE, gives '?'.
        /// </summary>
        static char Letter(Block.COLOR color) => color switch
        {
            Block.COLOR.RED => 'R',
            Block.COLOR.YELLOW => 'Y',
            Block.COLOR.BLUE => 'B',
            Block.COLOR.GREEN => 'G',
            Block.COLOR.BLACK => 'K',
            Block.COLOR.STONE => 'S',
            _ => '?',
        };
    }

    public static partial class Prefabs
    {
        // The worlds DataManager holds: 4 themed worlds and the free-mode world, each with its block prefab.
        public static StageGridItem[] Stages(Transform holder)
        {
            // Five stages: indexes 0 to 3 are the themed worlds and index 4, FREE MODE, is the
            // free-mode world.
            string[] names = { "1", "2", "3", "4", "FREE MODE" };
            Color[] ones = { new Color(0.95f, 0.6f, 0.3f), new Color(0.3f, 0.7f, 0.95f), new Color(0.4f, 0.85f, 0.45f), new Color(0.75f, 0.45f, 0.9f), new Color(0.9f, 0.9f, 0.9f) };
            var stages = new StageGridItem[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                GameObject go = Kit.Obj("Stage" + (i + 1), holder, true, typeof(Animator), typeof(StageGridItem));
                go.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
                Kit.Obj("Cube", go.transform);
                StageGridItem stage = go.GetComponent<StageGridItem>();
                stage.StageName = names[i];
                stage.StageNumber = i;
                stage.FreeMode = i == 4;
                // Only the first world and free mode need no unlock.
                stage.Condition = i == 0 || stage.FreeMode ? StageGridItem.OPEN_CONDITION.NONE : StageGridItem.OPEN_CONDITION.UNLOCK;
                // Prices step by 100: 0, 100, 200 and 300, and 400 for free mode.
                stage.openPrice = 100 * i;
                stage.One = ones[i];
                // The second colour is the first at half strength, so (0.95, 0.6, 0.3) gives
                // (0.475, 0.3, 0.15); alpha stays at the constructor's default of 1.
                stage.Two = new Color(ones[i].r * 0.5f, ones[i].g * 0.5f, ones[i].b * 0.5f);
                stage.Intense = 1f;
                stage.Exponent = 1f;
                stage.Pitch = 0f;
                stage.Yaw = 0f;
                // Every world uses the same colour waves, 2 and 4.
                stage.StageBlockColorWaves = new[] { 2, 4 };
                // Each world gets its own block prefab, placed directly under the holder.
                stage.Cube = BlockPrefab(holder, i);
                stages[i] = stage;
            }
            return stages;
        }

        // A block prefab: one cube prefab per colour (RED..STONE, indexed by Block.COLOR).
        static Block BlockPrefab(Transform holder, int world)
        {
            Block block = Kit.Add<Block>(holder, "Block Cube " + (world + 1));
            // There is one cube for each colour whose value is below NONE, so BlockObj is indexed
            // by Block.COLOR and NONE has no cube.
            int count = (int)Block.COLOR.NONE;
            block.BlockObj = new GameObject[count];
            for (int c = 0; c < count; c++)
            {
                // Cubes are named after their colour, as in Cube RED, and sit under the holder
                // beside the block, not under it.
                GameObject cube = Kit.Obj("Cube " + (Block.COLOR)c, holder, true, typeof(Animator), typeof(Cube));
                GameObject mesh = Kit.Obj("Cube", cube.transform, true, typeof(MeshRenderer));
                Cube part = cube.GetComponent<Cube>();
                part.CubeObj = mesh;
                // Both particle objects start inactive.
                part.PopParticle = Kit.Obj("PopParticle", cube.transform, false);
                part.BlowParticle = Kit.Obj("BlowParticle", cube.transform, false);
                part.Anim = cube.GetComponent<Animator>();
                block.BlockObj[c] = cube;
            }
            return block;
        }
    }
}
