/*
 * Puts a level into boss mode and checks where the boss sits on the board, its health markers, its
 * skill, its death and the damage it takes. BossLevel writes the map level to PlayerPrefs and
 * builds the scene with a boss centred on (4, 6), a second place at (4, 2), six life and a skill
 * blood count of 2. It then runs 1.2 s and keeps the single BossManager and its Spine state.
 * Playing names the animation on a track or gives null, and Full lists whether each marker's full
 * image is shown.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The boss, its health markers and the damage it takes, in a level scene in boss mode.</summary>
public class BossTests : SceneTest
{
    private LevelScene m_Scene;
    private BossManager m_Boss;
    private Spine.AnimationState m_State;

    private void BossLevel(int level = 1, bool isLast = false)
    {
        // MapLevel is stored before the scene is built; it picks the skin: 1 gives ZJ_1, 81 gives
        // ZJ_6, 101 gives ZJ_5, and 141 starts as ZJ_1, turning to ZJ_8.
        PlayerPrefs.SetInt("MapLevel", level);
        m_Scene = Scenes.Level(l =>
        {
            l.isModBoss = true;
            l.m_bossPos = new Vector2(4, 6);
            l.m_BossPlaces = new[] { new Vector2(4, 6), new Vector2(4, 2) };
            l.m_BossLife = 6;
            l.m_SkillBloodCount = 2;
            l.isLastBossInMap = isLast;
        });
        Run(1.2f);
        m_Boss = Object.FindObjectsOfType<BossManager>().Single();
        m_State = m_Boss.GetComponent<SkeletonAnimation>().state;
    }

    private string Playing(int track)
    {
        Spine.TrackEntry entry = m_State.GetCurrent(track);
        return entry == null ? null : entry.ToString();
    }

    private bool[] Full()
    {
        return m_Scene.Level.m_BossBloods.Select(b => b.transform.Find("full").GetComponent<Image>().enabled).ToArray();
    }

    [Fact]
    public void TheBossEntersOnItsCellsAndIdles()
    {
        BossLevel();
        Assert.Same(m_Boss, m_Scene.Level.m_bossManager);
        Assert.Equal("ZJ_1", m_Boss.GetComponent<SkeletonAnimation>().skeleton.SlotsSkin.Name);
        Assert.Equal("boss_xunhuan", Playing(1));
        // The boss covers the 3-by-3 block round its centre, so (3, 7) is BossBlock; (2, 6) and
        // (4, 4), two steps from the centre in a straight line, are hurt positions, while the
        // diagonal (2, 4) is not.
        Assert.Equal(new Vector2(4, 6), m_Scene.Board.m_BossCenter);
        Assert.Equal(M_SquareState.BossBlock, m_Scene.Board.FloorPool[3, 7].SquareState);
        Assert.Equal(M_SquareState.Normal, m_Scene.Board.FloorPool[2, 6].SquareState);
        Assert.True(m_Scene.Board.FloorPool[2, 6].isBossHurtPosition && m_Scene.Board.FloorPool[4, 4].isBossHurtPosition);
        Assert.False(m_Scene.Board.FloorPool[2, 4].isBossHurtPosition);
    }

    [Fact]
    public void NoItemStaysOnTheBossCellsBeforeOrAfterItMoves()
    {
        BossLevel();
        // 72 = 81 − 9 items; after the skill moves the boss to (4, 2), only row 4 of columns 3 to
        // 5 keeps items, both blocks stay empty and 81 − 18 = 63 remain.
        Assert.Equal(72, Object.FindObjectsOfType<ItemManager>().Length);
        m_Scene.Level.LaunchBossSkill(true);
        Run(0.1f);
        for (int x = 3; x <= 5; x++)
        {
            for (int y = 1; y <= 7; y++) Assert.Equal(y == 4, m_Scene.Board.ItemPool[x, y] != null);
        }
        Assert.Equal(63, Object.FindObjectsOfType<ItemManager>().Length);
    }

    [Theory]
    [InlineData(81, "ZJ_6")]
    [InlineData(101, "ZJ_5")]
    public void MapsFiveAndSixSwapTheirSkins(int level, string skin)
    {
        BossLevel(level);
        Assert.Equal(skin, m_Boss.GetComponent<SkeletonAnimation>().skeleton.Skin.Name);
    }

    [Fact]
    public void TheMapEightBossChangesSkinInItsFogWhichThenGoes()
    {
        BossLevel(141);
        Spine.Skeleton skeleton = m_Boss.GetComponent<SkeletonAnimation>().skeleton;
        Assert.Equal("ZJ_1", skeleton.Skin.Name);
        m_Boss.LaunchSkill();
        Assert.Equal("boss_jineng", Playing(3));
        GameObject fog = GameObject.FindObjectsOfType<SkeletonAnimation>().Single(s => s.name == "BossFog(Clone)").gameObject;
        Run(0.8f);
        Assert.Equal("ZJ_8", skeleton.SlotsSkin.Name);
        Run(0.8f);
        Assert.True(fog == null);
    }

    [Fact]
    public void AHitEmptiesMarkersAndTheSkillPartIdlesDifferently()
    {
        BossLevel();
        // Markers empty from the end. With three left the skill part has not begun; with two,
        // matching the skill blood count, it has: the idle becomes boss_xunhuan2 and BlockHurt
        // then plays boss_fangyu on track 8 for under 1.1 s.
        m_Scene.Level.HurtBoss(3);
        Assert.Equal("boss_beigongji", Playing(2));
        m_Boss.BlockHurt();
        Assert.Null(Playing(8));
        Run(1.1f);
        Assert.Equal(new[] { true, true, true, false, false, false }, Full());
        Assert.False(m_Scene.Level.isBossSkillPartLife());
        m_Scene.Level.HurtBoss(1);
        Run(1.1f);
        Assert.True(m_Scene.Level.isBossSkillPartLife());
        Assert.Equal("boss_xunhuan2", Playing(1));
        m_Boss.BlockHurt();
        Assert.Equal("boss_fangyu", Playing(8));
        Run(1.1f);
        Assert.Null(Playing(8));
        Assert.Equal("boss_xunhuan2", Playing(1));
    }

    [Fact]
    public void TheSkillRefillsAMarkerAndMovesTheBoss()
    {
        BossLevel();
        // The skill refills one marker and moves the boss to (4, 2); its transform goes to (0,
        // −320, 0), since (4 − 4) × 160 = 0 and (2 − 4) × 160 = −320.
        m_Scene.Level.HurtBoss(2);
        Run(1.1f);
        m_Boss.LaunchSkill(true);
        Run(1.6f);
        Assert.Equal(new[] { true, true, true, true, true, false }, Full());
        Assert.Equal(new Vector2(4, 2), m_Scene.Level.m_bossPos);
        Assert.Equal(M_SquareState.Normal, m_Scene.Board.FloorPool[4, 6].SquareState);
        Assert.False(m_Scene.Board.FloorPool[2, 6].isBossHurtPosition);
        Assert.Equal(M_SquareState.BossBlock, m_Scene.Board.FloorPool[4, 2].SquareState);
        Assert.Equal(new Vector3(0, -320, 0), m_Boss.transform.position);
        // Without the true argument the skill refills the last marker but leaves the boss where it
        // is.
        m_Boss.LaunchSkill();
        Run(1.4f);
        Assert.Equal(new Vector2(4, 2), m_Scene.Level.m_bossPos);
        Assert.All(Full(), Assert.True);
    }

    [Theory]
    [InlineData(true, "boss_siwang", null)]
    [InlineData(false, "boss_tuichang", "boss_siwang_xunhuan")]
    public void AKilledBossPlaysItsDeathAndNothingAfter(bool isLast, string death, string after)
    {
        BossLevel(1, isLast);
        // Nine damage exceeds the six markers; the death animation on track 4 depends on
        // isLastBossInMap, and m_bossManager is cleared at once.
        m_Scene.Level.HurtBoss(9);
        Assert.Equal(death, Playing(4));
        Assert.Null(m_Scene.Level.m_bossManager);
        m_Boss.BeHurt();
        m_Boss.LaunchSkill();
        m_Scene.Level.HurtBoss(1);
        Assert.Null(Playing(2));
        Assert.Null(Playing(3));
        Run(0.5f);
        // IsBossDead turns true between 0.5 and 0.7 s after the kill; by 1.2 s a last boss is
        // destroyed, and any other loops boss_siwang_xunhuan on track 5.
        Assert.False(m_Scene.Level.IsBossDead);
        Run(0.2f);
        Assert.True(m_Scene.Level.IsBossDead);
        Run(0.5f);
        Assert.Equal(isLast, m_Boss == null);
        if (!isLast) Assert.Equal(after, Playing(5));
        Assert.All(Full(), Assert.False);
    }

    [Fact]
    public void MatchedCellsBesideTheBossHurtItByTheirSum()
    {
        BossLevel();
        ArrayList Pair(int x, int y, int type, int damage) => new ArrayList { new Vector2(x, y), type, damage };
        m_Scene.Effects.checkHurtBoss(new ArrayList { Pair(0, 0, 3, 1), Pair(1, 0, 3, 1) });
        Assert.Empty(Engine.PlayedSounds);
        m_Scene.Effects.m_CleanedLocks.Add(new Vector2(5, 4));
        // Only (3, 4), (4, 4) and (5, 4), under the boss's block, count: 1 + 2 + 1 = 4 leaves 2 of
        // 6 markers full, so (6, 4) and (2, 3) add nothing, and (5, 4) counts although it was in
        // m_CleanedLocks.
        m_Scene.Effects.checkHurtBoss(new ArrayList { Pair(3, 4, 3, 1), Pair(4, 4, 3, 2), Pair(5, 4, 3, 1), Pair(6, 4, 7, 1), Pair(2, 3, 3, 1) });
        Assert.Empty(m_Scene.Effects.m_CleanedLocks);
        Run(0.6f);
        Assert.Equal(new[] { true, true, false, false, false, false }, Full());
        // The second call shows −2 and kills the boss; each damaging call plays one Boss_Hurt and
        // leaves one loss label.
        m_Scene.Effects.checkHurtBoss(new ArrayList { Pair(2, 5, 9, 1), Pair(2, 6, 3, 2), Pair(2, 7, 3, 0) }, true);
        Assert.Null(m_Scene.Level.m_bossManager);
        Assert.Equal(2, Engine.PlayedSounds.Count(s => s == "Boss_Hurt"));
        Assert.Equal(new[] { "-2", "-4" }, Object.FindObjectsOfType<BossBloodLoseShowManager>().Select(b => b.GetComponent<TextMesh>().text).OrderBy(t => t));
    }

    [Fact]
    public void AMarkerShowsTheEffectsEndAndSkillMarkersAreMarked()
    {
        BossLevel();
        BloodManager marker = m_Scene.Level.m_BossBloods[5];
        Assert.True(m_Scene.Level.m_BossBloods[1].GetComponent<Image>().enabled);
        Assert.Equal("SkillBlood", m_Scene.Level.m_BossBloods[1].transform.Find("full").GetComponent<Image>().sprite.name);
        Assert.False(marker.GetComponent<Image>().enabled);
        // damageIt keeps the full image past 0.3 s and clears it by 0.6 s; _DoDamage on a new
        // marker clears it at once.
        marker.damageIt();
        Run(0.3f);
        Assert.True(marker.transform.Find("full").GetComponent<Image>().enabled);
        Run(0.3f);
        Assert.False(marker.transform.Find("full").GetComponent<Image>().enabled);
        Assert.DoesNotContain(Object.FindObjectsOfType<MultyExPlosionEffect>(), e => e.gameObject.activeSelf);
        marker.fillBlood();
        Run(0.6f);
        Assert.True(marker.transform.Find("full").GetComponent<Image>().enabled);
        GameObject fresh = Object.Instantiate(m_Scene.Level.m_BloodMarker, Vector2.zero, Quaternion.identity) as GameObject;
        fresh.GetComponent<BloodManager>()._DoDamage();
        Assert.False(fresh.transform.Find("full").GetComponent<Image>().enabled);
    }

    [Fact]
    public void APieceFlyingAtTheBossHurtsItByOneAndIsCollected()
    {
        BossLevel();
        GameObject piece = m_Scene.Board.ItemPool[0, 0];
        // The flying red piece costs the boss one marker with a −1 label and is counted in slot 0.
        piece.GetComponent<ItemManager>().ItemType = M_ItemType.SquareMarch;
        piece.GetComponent<ItemManager>().m_Color = M_ItemColor.Color_R;
        m_Scene.Effects.removeItem(piece, Vector2.zero);
        Run(2.6f);
        Assert.True(piece == null);
        Assert.Equal(new[] { true, true, true, true, true, false }, Full());
        Assert.Equal("-1", Object.FindObjectsOfType<BossBloodLoseShowManager>().Single().GetComponent<TextMesh>().text);
        Run(1.2f);
        Assert.Equal(1, m_Scene.Head.m_Collected[0]);

        GameObject blaster = m_Scene.Board.ItemPool[8, 0];
        m_Scene.Board.ItemPool[8, 0] = null;
        m_Scene.Board.explosionCount++;
        // A march with count 3 aimed at the boss centre empties all of row 6, kills the boss and
        // leaves explosionCount at 0.
        m_Scene.Effects.StartCoroutine(m_Scene.Effects.squareMarchEffect(blaster, m_Scene.Board.m_BossCenter, 3));
        Run(2.5f);
        for (int x = 0; x < 9; x++) Assert.Null(m_Scene.Board.ItemPool[x, 6]);
        Assert.Null(m_Scene.Level.m_bossManager);
        Assert.Equal(0, m_Scene.Board.explosionCount);
    }
}
