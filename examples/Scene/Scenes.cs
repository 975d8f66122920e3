// The host's part of the start: the level scene and the map scene, built in code as Unity's scene
// and prefab files would hold them (objects, components, Inspector values, and the Spine
// descriptions of the animations whose events the scripts listen for). It holds no game rule.
using System;
using System.Reflection;
using Spine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The level scene's main objects, and the prefabs a level places by hand.</summary>
public class LevelScene
{
    /// <summary>
    /// Filled inside the load callback of Scenes.Level; each field stays null until that callback
    /// has run.
    /// </summary>
    public M_GamePlay Board;
    public MoveEffectManager Effects;
    public LevelManager Level;
    public UIHeadManager Head;
    public GameObject Book;
}

public static class Scenes
{
    public const string LevelName = "LevelSence", MapName = "Map";
    /// <summary>
    /// Parent of the current scene's templates; each load replaces it, and Prefab needs it set, so
    /// Prefab may only be called inside a load callback.
    /// </summary>
    private static GameObject s_Prefabs;

    /// <summary>Loads the level scene; configure sets the level's data before the scene wakes.</summary>
    public static LevelScene Level(Action<LevelManager> configure = null)
    {
        var scene = new LevelScene();
        // Everything below builds the scene's objects; configure is called at the end, after all
        // defaults are set, so a level's data can override any of them.
        Engine.LoadScene(LevelName, () =>
        {
            s_Prefabs = new GameObject("Prefabs");
            // The templates sit under an inactive object so their scripts do not wake and they do
            // not show; copies made from them are placed elsewhere and are active.
            s_Prefabs.SetActive(false);
            // One SkeletonData shared by the stone, the book and the gift box.
            SkeletonData stones = StoneData();

            GameObject square = Prefab("Square");
            SquareManager squareManager = square.AddComponent<SquareManager>();
            squareManager.m_upperSpriteRender = Sprite(Child(square, "Upper"), "Upper");
            squareManager.m_lowerSpriteRender = Sprite(Child(square, "Lower"), "Lower");
            // The scorched overlay is a third renderer, on its own "Lower2" child.
            squareManager.m_lowerSpriteRender2 = Sprite(Child(square, "Lower2"), "Scorched");
            squareManager.m_lowerSprites = Sprites("Ice1", "Ice2", "Ice3", "Ice4", "Grass", "MagicGrass");

            var items = new GameObject[6];
            for (int i = 0; i < 6; i++)
            {
                // i+1 runs 1..6, Color_B to Color_Y, so items[i] is the prefab for colour i+1, the
                // order m_Items keeps; the names come out as "Item_Color_B" and so on.
                var color = (M_ItemColor)(i + 1);
                items[i] = Item("Item_" + color, color, M_ItemType.Normal);
            }
            GameObject dragon = Item("Dragon", M_ItemColor.Color_Dragon1, M_ItemType.Dragon);
            // The dragon gets a Spine child with no data under the "Item" child that already
            // carries its sprite.
            Skeleton(Child(dragon.transform.Find("Item").gameObject, "Dragon"), null);

            GameObject stone = Block("Stone", stones, M_ItemType.Stone, "shitou_xunhuan");
            scene.Book = Block("Book", stones, M_ItemType.Book, "shu_3_XH");
            // The book alone gets a colour, Color_specail_Pos1; the stone and the gift box keep
            // the default.
            scene.Book.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_specail_Pos1;
            GameObject gift = Block("Gift", stones, M_ItemType.SantaGift, "hezi_3_XH");

            GameObject rope = Prefab("Lock");
            rope.AddComponent<LockManager>();
            // Two half-second animations on the rope's Spine child, while the still "Image" child
            // shows the rope sprite.
            Skeleton(Child(rope, "Item"), new SkeletonData().Add("shengzi_ruchang", 0.5f).Add("shengzi_tuichang", 0.5f));
            Sprite(Child(rope, "Image"), "Lock");

            GameObject keyFind = Prefab("KeyFind");
            // Loops its one named animation with no skeleton data.
            Skeleton(keyFind, null, "guang", true);
            GameObject key = Prefab("GoldKey");
            Sprite(key, "BigKey");
            GoldKeyManager goldKey = key.AddComponent<GoldKeyManager>();
            // The big key sprite is on the renderer; the small one is kept for keys placed with
            // isSmall.
            goldKey.m_smallKey = new Sprite("SmallKey");
            goldKey.m_KeyFind = keyFind;
            Animation keyAnimation = key.AddComponent<Animation>();
            keyAnimation.AddClip(new AnimationClip("Punch_Key"), "Punch_Key");
            // The Punch_Key clip is added but the Animation starts disabled.
            keyAnimation.enabled = false;

            GameObject pend = Prefab("PendItem");
            pend.AddComponent<PendItemManager>();
            // Each pair after a length names an event and the second it fires inside that
            // animation: the entry runs 1.2 s with events at 0.2, 0.6 and 1.0. The sun starts on
            // its entry animation, not looped.
            Skeleton(pend, new SkeletonData()
                .Add("taiyang_ruchang", 1.2f, ("yun", 0.2f), ("diban_ruchang", 0.6f), ("DL_yuanjian", 1f))
                .Add("taiyang_tuichang", 0.8f).Add("yun_tuichang", 0.6f), "taiyang_ruchang");

            GameObject fog = Prefab("BossFog");
            Skeleton(fog, new SkeletonData().Add("wu", 1.5f, ("BOSS", 0.7f)), "wu");
            GameObject boss = Prefab("Boss");
            boss.AddComponent<BossManager>().m_BossFog = fog;
            Skeleton(boss, new SkeletonData()
                .Add("boss_ruchang", 1f, ("zhenpin", 0.5f))
                .Add("boss_jineng", 1.2f, ("shifa", 0.8f)), "boss_ruchang");

            GameObject marker = Prefab("BloodMarker");
            marker.AddComponent<Image>();
            // A health marker: the root Image, a skill sprite for the first m_SkillBloodCount
            // markers, and a "full" child showing the blood sprite.
            marker.AddComponent<BloodManager>().m_skillBloodSprite = new Sprite("SkillBlood");
            Child(marker, "full").AddComponent<Image>().sprite = new Sprite("Blood");

            GameObject corner = Prefab("Corner");
            corner.AddComponent<CornerManager>();
            Sprite(corner, "Corner");
            // ItemManager.tryChangePower looks up "Item/Corner(Clone)/CornerText", so this prefab
            // name and this child name must stay as they are.
            GameObject cornerText = Child(corner, "CornerText");
            cornerText.AddComponent<TextMesh>();
            cornerText.AddComponent<MeshRenderer>();

            GameObject clicked = Prefab("ClickedSquare");
            Sprite(clicked, "ClickedSquare");
            clicked.AddComponent<Animation>();

            GameObject tool = Prefab("Tool");
            tool.AddComponent<ToolAnimation>();
            Skeleton(tool, ToolData());
            Child(tool, "ItemBone");

            GameObject lines = Prefab("MultyItems");
            Skeleton(lines, null);

            GameObject boardObject = new GameObject("Board");
            // The board and the effects share one object with MarchManager and MapManager.
            scene.Board = boardObject.AddComponent<M_GamePlay>();
            scene.Board.m_Square = square;
            scene.Board.m_Tool = tool;
            scene.Board.m_FiveItem = dragon;
            scene.Board.m_MultyItems = new[] { lines };
            // Stone, rope, book and gift box, in this order.
            scene.Board.m_Blocks = new[] { stone, rope, scene.Book, gift };
            scene.Effects = boardObject.AddComponent<MoveEffectManager>();
            scene.Effects.m_ItemDeadEffect = Pooled("ItemDeadEffect");
            // These two pooled effects are the same objects handed to PoolMaster below.
            scene.Effects.m_IceBreak = Pooled("IceBreak");
            scene.Effects.ClickedSquare = clicked;
            scene.Effects.m_Corner = corner;
            var curves = new AnimationCurve[9];
            // Nine curves from (0,0) to (1,1) whose start slope grows by 0.25: curve 0 leaves at
            // 0.5, curve 8 at 2.5.
            for (int i = 0; i < 9; i++) curves[i] = new AnimationCurve(new Keyframe(0, 0, 0, 0.5f + i * 0.25f), new Keyframe(1, 1, 1, 1));
            // The field is private, so Set writes it by name, which must match the field exactly.
            Set(scene.Effects, "m_CocllectCurves", curves);
            boardObject.AddComponent<MarchManager>();
            boardObject.AddComponent<MapManager>();

            GameObject head = new GameObject("UIHead");
            // LevelManager.UpdateCollectPos reads these world positions in Start: goals at x -200,
            // 0 and 200 and the hero at -500, all at y 900.
            head.transform.position = new Vector3(0, 900, 0);
            scene.Head = head.AddComponent<UIHeadManager>();
            scene.Head.m_GoalIcons = new Transform[3];
            scene.Head.m_GoalTexts = new Text[3];
            for (int i = 0; i < 3; i++)
            {
                GameObject icon = Child(head, "Goal" + (i + 1));
                icon.transform.localPosition = new Vector3(-200 + i * 200, 0, 0);
                scene.Head.m_GoalIcons[i] = icon.transform;
                scene.Head.m_GoalTexts[i] = Child(icon, "Count").AddComponent<Text>();
            }
            scene.Head.m_HeroIcon = Child(head, "Hero").transform;
            scene.Head.m_HeroIcon.localPosition = new Vector3(-500, 0, 0);

            GameObject pool = new GameObject("PoolMaster");
            GameObject bloodLose = Prefab("BossBloodLose_Show");
            bloodLose.AddComponent<TextMesh>();
            bloodLose.AddComponent<MeshRenderer>();
            // BossBloodLoseShowManager reads the TextMesh from its own object, so both live on the
            // pooled prefab.
            bloodLose.AddComponent<BossBloodLoseShowManager>();
            GameObject explosion = Pooled("MultyExplosionEffect", new SkeletonData()
                .Add("Blood_Lose", 0.5f).Add("Blood_Add", 0.5f));
            explosion.AddComponent<MultyExPlosionEffect>();
            // The four prefabs follow the order of PoolType's members.
            pool.AddComponent<PoolMaster>().m_Prefabs = new[] { explosion, scene.Effects.m_IceBreak, scene.Effects.m_ItemDeadEffect, bloodLose };

            new GameObject("LevelSounds").AddComponent<LevelSounds>();

            // Created last, after the board and head it refers to.
            scene.Level = new GameObject("LevelManager").AddComponent<LevelManager>();
            scene.Level.m_UIHeadManager = scene.Head;
            scene.Level.m_Items = items;
            scene.Level.m_GoldKey = key;
            scene.Level.m_PendItem = pend;
            scene.Level.m_Boss = boss;
            scene.Level.m_BloodMarker = marker;
            scene.Level.isMod_Collect = true;
            // Slot 1 collects Color_R and slot 2 Color_G, twenty each, so checkCollectionColor
            // returns 1 and 2 for them; slot 3 holds colour 0 with target 0.
            scene.Level.m_Collections = new[] { M_ItemColor.Color_R, M_ItemColor.Color_G, (M_ItemColor)0 };
            scene.Level.m_CollectionTargets = new[] { 20, 20, 0 };
            scene.Level.m_CollegeCollection = M_ItemColor.Color_Y;
            // Runs last, so whatever configure sets replaces the defaults above.
            if (configure != null) configure(scene.Level);
        });
        return scene;
    }

    /// <summary>Loads the map scene with the prize wheel panel open.</summary>
    public static TurnTableManager Map()
    {
        // Assigned inside the callback, so null until it runs.
        TurnTableManager wheel = null;
        Engine.LoadScene(MapName, () =>
        {
            s_Prefabs = new GameObject("Prefabs");
            s_Prefabs.SetActive(false);

            GameObject slot = Prefab("Table_Reward");
            // The template for a wheel slot: its icon and a "Rare" mark child.
            TableManager table = slot.AddComponent<TableManager>();
            table.m_RewardImage = Child(slot, "Icon").AddComponent<Image>();
            table.m_RareMark = Child(slot, "Rare");
            table.m_RareMark.AddComponent<Image>();

            GameObject popup = Prefab("PopupReward");
            PopupReward reward = popup.AddComponent<PopupReward>();
            reward.m_Panel = Child(popup, "Panel");
            reward.m_RewardImage = Child(reward.m_Panel, "Image_Reward").AddComponent<Image>();
            reward.m_CountText = Child(reward.m_Panel, "Text_Count").AddComponent<Text>();
            // Button makes a named child with an Image only; it adds no Button component.
            reward.m_ClaimButton = Button(reward.m_Panel, "Button_Claim");
            reward.m_DoubleButton = Button(reward.m_Panel, "Button_Double");

            GameObject light = Prefab("CandleLight");
            Sprite(light, "CandleLight");
            GameObject shop = Prefab("Shop");
            shop.AddComponent<Image>();

            GameObject panel = new GameObject("TurnTable");
            wheel = panel.AddComponent<TurnTableManager>();
            // Eleven sprites: Reward0 to Reward9 and a rare Reward9.
            wheel.m_RewardSprites = Sprites("Reward0", "Reward1", "Reward2", "Reward3", "Reward4", "Reward5", "Reward6",
                "Reward7", "Reward8", "Reward9", "Reward9_Rare");
            wheel.m_Shop = shop.transform;
            wheel.m_PopupReward = popup.transform;
            wheel.m_CandleLight = light.transform;
            wheel.m_Table_Reward = slot.transform;
            // Program.PrintWheel looks up TurnTable/Scaler/Scaler/RewardTable and its Button and
            // Tables children by path; renaming any level makes its Find return null.
            GameObject outer = Child(panel, "Scaler");
            Child(outer, "Curtain").AddComponent<Image>();
            GameObject inner = Child(outer, "Scaler");
            GameObject rewardTable = Child(inner, "RewardTable");
            GameObject spin = Button(rewardTable, "Button");
            Child(Child(spin, "Image_Gold"), "Text_Gold").AddComponent<Text>();
            // The free label reads "Free"; the gold price text starts empty.
            Child(spin, "Text_Free").AddComponent<Text>().text = "Free";
            Child(rewardTable, "Tables");
            Button(inner, "Button_Close");
            Child(inner, "Candle1");
            Child(inner, "Candle2");
            Child(Child(inner, "WoodBoard"), "Text_Explain").AddComponent<Text>();

            new GameObject("MapSounds").AddComponent<MapSounds>();
            GameObject headObject = new GameObject("HeadInMap");
            HeadInMap headInMap = headObject.AddComponent<HeadInMap>();
            headInMap.m_TurnRewardButton = Child(headObject, "TurnRewardButton").AddComponent<Animation>();
            // HeadInMap.Start enables this looping animation only while GetTurnRewardCosts() is
            // below 1.
            headInMap.m_TurnRewardButton.wrapMode = WrapMode.Loop;
        });
        return wheel;
    }

    /// <summary>Lengths and events of the stones', books' and gift boxes' animations.</summary>
    private static SkeletonData StoneData()
    {
        // Every animation lasts half a second except hezi_1_TC, which lasts one second with one
        // event at its midpoint.
        return new SkeletonData()
            .Add("shitou_ruchang", 0.5f).Add("shitou_ruchang_zhong", 0.5f).Add("shitou_ruchang_xiao", 0.5f)
            .Add("shitou_tuichang", 0.5f).Add("shitou_tuichang_zhong", 0.5f).Add("shitou_tuichang_xiao", 0.5f)
            .Add("shu_3_TC", 0.5f).Add("shu_2_TC", 0.5f)
            .Add("hezi_3_TC", 0.5f).Add("hezi_2_TC", 0.5f).Add("hezi_1_TC", 1f, ("CX_yuanjian", 0.5f));
    }

    /// <summary>The tools' animations: where each tool strikes, and where a hand takes and drops its item.</summary>
    private static SkeletonData ToolData()
    {
        // The names come from M_Functions; the hammer, broom and mirror share one event name.
        return new SkeletonData()
            .Add(M_Functions.Tool_Hammer_Launch, 0.8f, ("yuanjian_baozha", 0.5f))
            .Add(M_Functions.Tool_FlyBroom_Launch, 0.8f, ("yuanjian_baozha", 0.5f))
            .Add(M_Functions.Tool_MagicCap_Launch_In, 0.6f)
            .Add(M_Functions.Tool_MagicCap_Launch_Out, 0.5f)
            .Add(M_Functions.Tool_Mirror_Launch_Top, 1f, ("yuanjian_baozha", 0.5f))
            .Add(M_Functions.Tool_Hand_Launch_In, 0.5f)
            .Add(M_Functions.Tool_Hand_Move_In, 0.5f, ("yuanjian_F", 0.1f), ("yuanjian_Z", 0.4f))
            .Add(M_Functions.Tool_Hand_Move_Out, 1f, ("yuanjian_DL", 0.3f), ("yuanjian_R", 0.8f));
    }

    private static GameObject Prefab(string name)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the new object's local values, so it sits at its parent's
        // origin; s_Prefabs must be set or this throws.
        go.transform.SetParent(s_Prefabs.transform, false);
        return go;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static GameObject Button(GameObject parent, string name)
    {
        GameObject button = Child(parent, name);
        button.AddComponent<Image>();
        return button;
    }

    private static SpriteRenderer Sprite(GameObject go, string sprite)
    {
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        renderer.sprite = new Sprite(sprite);
        return renderer;
    }

    private static Sprite[] Sprites(params string[] names)
    {
        // Array.ConvertAll keeps the order, so the sprite at index i is named names[i].
        return Array.ConvertAll(names, n => new Sprite(n));
    }

    private static SkeletonAnimation Skeleton(GameObject go, SkeletonData data, string animation = null, bool loop = false)
    {
        // The MeshRenderer comes first; Block reads it back with GetComponent to set its sorting
        // order.
        go.AddComponent<MeshRenderer>();
        SkeletonAnimation skeleton = go.AddComponent<SkeletonAnimation>();
        skeleton.skeletonData = data;
        skeleton.loop = loop;
        // A null animation leaves the name unset; loop is applied either way.
        if (animation != null) skeleton.AnimationName = animation;
        return skeleton;
    }

    private static GameObject Item(string name, M_ItemColor color, M_ItemType type)
    {
        GameObject item = Prefab(name);
        ItemManager itemManager = item.AddComponent<ItemManager>();
        itemManager.m_Color = color;
        itemManager.ItemType = type;
        // ItemManager.SetItemLayer later changes this same renderer's order, for example to 150
        // for a flying item.
        Sprite(Child(item, "Item"), name).sortingOrder = 100;
        return item;
    }

    /// <summary>A stone, book or gift box: a Spine "Item" child and a still "Image" child.</summary>
    private static GameObject Block(string name, SkeletonData data, M_ItemType type, string idle)
    {
        GameObject block = Prefab(name);
        ItemManager itemManager = block.AddComponent<ItemManager>();
        itemManager.ItemType = type;
        StoneManager stoneManager = block.AddComponent<StoneManager>();
        stoneManager.m_itemManager = itemManager;
        // Three sprites named after the block with _S, _M and _L, e.g. Stone_S, Stone_M and
        // Stone_L.
        stoneManager.m_sprites = Sprites(name + "_S", name + "_M", name + "_L");
        // The looping idle animation draws at order 100, the same as the items' sprites.
        Skeleton(Child(block, "Item"), data, idle, true).GetComponent<MeshRenderer>().sortingOrder = 100;
        Sprite(Child(block, "Image"), name);
        return block;
    }

    private static GameObject Pooled(string name, SkeletonData data = null)
    {
        GameObject effect = Prefab(name);
        Skeleton(effect, data);
        return effect;
    }

    /// <summary>An Inspector value of a private [SerializeField] field.</summary>
    private static void Set(object target, string field, object value)
    {
        // A wrong name or a private field of a base class makes GetField return null, and SetValue
        // then throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }
}
