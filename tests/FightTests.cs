/*
 * Plays out fights through the host fixture and judges them by scene state. That state covers
 * which ring each knife hangs under, its layer and collider, child counts, the camera size, and
 * the printed sound and vibration lines. Knives are put on the map by activating spare children of
 * KinfeNodes, and rivals are placed by moving them or through Hold. Several tests call Arena again
 * midway so that each case starts from a fresh match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Pick-ups, clashes, kills, the player's defeat, the rivals' play and the obstacles.</summary>
public class FightTests : HostFixture
{
    /// <summary>
    /// Every knife with no parent, that is, one held by no ring; knocked and dropped knives show up
    /// here.
    /// </summary>
    static List<KinfeControl> Loose => UnityEngine.Object.FindObjectsOfType<KinfeControl>().Where(k => k.transform.parent == null).ToList();

    /// <summary>
    /// Reuses the first inactive node under KinfeNodes as a loose knife at the given spot; First
    /// throws if every node is already active.
    /// </summary>
    static Transform LooseKnifeAt(Vector3 position)
    {
        Transform knife = Children(Find("KinfeNodes").transform).First(k => !k.gameObject.activeSelf);
        knife.position = position;
        knife.gameObject.SetActive(true);
        return knife;
    }

    [Fact]
    public void LooseKnivesJoinTheRingTheyTouchWithItsSprite()
    {
        Arena();
        // The player starts at the origin, so a knife placed there is walked over, joins the
        // player's ring and takes the Weapons_0 sprite.
        Transform walked = LooseKnifeAt(Vector3.zero);
        Run("frames 2");
        Assert.Equal(Player.center.transform, walked.parent);
        Assert.Equal("Weapons_0", walked.GetComponent<SpriteRenderer>().sprite.name);

        Run("down 640 360", "frames 30");
        float size = Camera.main.orthographicSize;
        Transform ringKnife = Player.center.transform.GetChild(2);
        // The knife is placed 0.3 beyond the third ring knife, outward from the player, so the
        // ring rather than the body touches it. Joining puts it on the Player layer and adds 0.05
        // to the camera size.
        Transform touched = LooseKnifeAt(ringKnife.position + (ringKnife.position - Player.transform.position).normalized * 0.3f);
        Run("frames 1");
        Assert.Equal(Player.center.transform, touched.parent);
        Assert.Equal(LayerMask.NameToLayer("Player"), touched.gameObject.layer);
        Assert.Equal(size + 0.05f, Camera.main.orthographicSize, 3);

        Leader rival = Rivals[0];
        // A rival touching a loose knife takes it onto its own ring, with the sprite named by its
        // kinfeName.
        Transform taken = LooseKnifeAt(rival.transform.position);
        Run("frames 2");
        Assert.Equal(rival.center.transform, taken.parent);
        Assert.Equal(rival.center.kinfeName, taken.GetComponent<SpriteRenderer>().sprite.name);
    }

    int PlayerKnives => Player.center.transform.childCount;

    /// <summary>
    /// Runs up to 60 frames while the player still holds all 6 knives and returns everything
    /// printed meanwhile, so a caller can look for the vibration line.
    /// </summary>
    string RunUntilThePlayerLosesAKnife()
    {
        string printed = "";
        for (int i = 0; i < 60 && PlayerKnives == 6; i++)
        {
            printed += Run("frames 1");
        }
        return printed;
    }

    [Fact]
    public void ClashesKnockKnivesLooseByTheirStances()
    {
        Arena();
        Run("down 640 360", "frames 30");
        Leader rival = Hold(Rivals[0], new Vector3(2.4f, 0, 0), KinfeState.attack);
        int rivalKnives = rival.center.transform.childCount;
        string printed = RunUntilThePlayerLosesAKnife();
        Assert.InRange(PlayerKnives, 1, 5);
        Assert.InRange(rival.center.transform.childCount, 0, rivalKnives - 1);
        Assert.Contains("device vibrates", printed);
        // While the player presses, the size is 6 plus 0.05 per held knife, so losing two of six
        // knives leaves 6.2.
        Assert.Equal(6 + 6 * 0.05f - (6 - PlayerKnives) * 0.05f, Camera.main.orthographicSize, 3);
        List<KinfeControl> flying = Loose;
        Run("frames 20");
        // Knocked knives stay off the Normal layer for at least 20 frames. By 40 frames they are
        // back on it as triggers in the normal state.
        Assert.All(flying, k => Assert.NotEqual(LayerMask.NameToLayer("Normal"), k.gameObject.layer));
        Run("frames 20");
        Assert.All(flying, k => Assert.True(k.gameObject.layer == LayerMask.NameToLayer("Normal") && k.box.isTrigger && k.state == KinfeState.normal));

        Arena();
        // Against a defending rival, the player's attack costs the player a knife. The rival keeps
        // all its knives, but one of them records a hit, and further contact over 60 frames knocks
        // some loose.
        rival = Hold(Rivals[0], new Vector3(2.4f, 0, 0), KinfeState.defense);
        rivalKnives = rival.center.transform.childCount;
        Run("down 640 360");
        RunUntilThePlayerLosesAKnife();
        Assert.InRange(PlayerKnives, 1, 5);
        Assert.Equal(rivalKnives, rival.center.transform.childCount);
        Assert.Contains(Children(rival.center.transform), k => k.GetComponent<KinfeControl>().hitCount == 1);
        Run("frames 60");
        Assert.True(rival.center.transform.childCount < rivalKnives);

        Arena();
        // Unpressed against a defending rival, the player loses no knife; instead the player's
        // center is jolted, which shows as isCenterRig in at least one frame.
        rival = Hold(Rivals[0], new Vector3(2.4f, 0, 0), KinfeState.defense);
        bool jolted = false;
        for (int i = 0; i < 30; i++)
        {
            Run("frames 1");
            jolted |= Player.center.isCenterRig;
        }
        Assert.True(jolted);
        Assert.Equal(6, PlayerKnives);
        Assert.Empty(Loose);

        Arena();
        Transform obstacle = Find("Obstacles").transform.GetChild(0);
        // An obstacle 1.9 above the player leaves the unpressed ring intact for 30 frames, but the
        // pressed ring loses knives to it.
        obstacle.position = new Vector3(0, 1.9f, 0);
        Run("frames 30");
        Assert.Equal(6, PlayerKnives);
        Run("down 640 360", "frames 30");
        Assert.True(PlayerKnives < 6);
    }

    [Fact]
    public void TouchingARivalWithFewerThanFourKnivesKillsIt()
    {
        Arena();
        Leader first = Rivals[0];
        first.enabled = true;
        // This rival still has its 2 or 3 starting knives, and placed 1.6 from the player it dies
        // in the first frame.
        first.transform.position = new Vector3(1.6f, 0, 0);
        List<Transform> knives = Children(first.center.transform).ToList();
        string printed = Run("frames 1");
        Assert.True(first.IsDead);
        Assert.Contains("sound: Defeat", printed);
        Assert.Contains("sound: Snicker", printed);
        Assert.Equal("Player", Text("KillHintText1"));
        Assert.Equal(first.center.Name, Text("KillHintText2"));
        Assert.Null(Find("KillImg"));
        Vector3[] fallen = knives.Select(k => k.position).ToArray();
        // The second child is the death effect. Over 30 frames it rises more than 0.5 and fades,
        // while the dropped knives scatter and become loose triggers on the Normal layer.
        Transform die = first.transform.GetChild(1);
        Assert.True(die.gameObject.activeSelf);
        Run("frames 30");
        Assert.True(die.position.y > first.transform.position.y + 0.5f);
        Assert.True(die.GetComponent<SpriteRenderer>().color.a < 1);
        Assert.Contains(knives.Select((k, i) => Vector3.Distance(k.position, fallen[i])), d => d > 0.5f);
        Assert.All(knives, k => Assert.True(k.parent == null && k.gameObject.layer == LayerMask.NameToLayer("Normal") && k.GetComponent<BoxCollider2D>().isTrigger));
        // By 90 frames after the kill, the rival is deactivated.
        Run("frames 60");
        Assert.False(first.gameObject.activeSelf);

        Leader second = Rivals[1];
        second.enabled = true;
        second.transform.position = new Vector3(-1.6f, 0, 0);
        for (int i = 0; i < 30 && !second.IsDead; i++)
        {
            Run("frames 1");
        }
        Assert.True(second.IsDead);
        // The first kill showed no kill image; the second kill shows Kill_2.
        Assert.Equal("Kill_2", Find("KillImg").GetComponent<Image>().sprite.name);

        Arena();
        // A rival held in attack at (10, -5) kills another rival placed 1.6 to its right. A kill
        // by a rival plays Die, where the player's kill above played Defeat.
        Hold(Rivals[0], new Vector3(10, -5, 0), KinfeState.attack);
        Leader victim = Rivals[1];
        victim.enabled = true;
        victim.transform.position = new Vector3(11.6f, -5, 0);
        printed = Run("frames 1");
        Assert.True(victim.IsDead);
        Assert.Contains("sound: Die", printed);
        Assert.DoesNotContain("sound: Defeat", printed);
    }

    [Fact]
    public void ARivalRingTouchingAPlayerWithFewerThanSixKnivesDefeatsThePlayer()
    {
        Arena(new Dictionary<string, string> { ["Level"] = "1" });
        // Destroying one of the six starting knives leaves the player with five. With Level 1, the
        // third rival holds at least four.
        UnityEngine.Object.Destroy(Player.center.transform.GetChild(0).gameObject);
        Run("frames 1");
        Leader rival = Hold(Rivals[2], new Vector3(1.4f, 0, 0), KinfeState.attack);
        Assert.True(rival.center.transform.childCount >= 4);
        string printed = Run("frames 2");
        Assert.True(Player.IsDead);
        Assert.Contains("sound: Die", printed);
        // On death the player's second child is shown and its own sprite is hidden, and 100 frames
        // later the hint names the winner.
        Assert.True(Player.transform.GetChild(1).gameObject.activeSelf);
        Assert.False(Player.GetComponent<SpriteRenderer>().enabled);
        Run("frames 100");
        Assert.Equal("You have been defeated by " + rival.center.Name, Text("Hint"));
    }

    [Fact]
    public void RivalsCollectChaseDefendWanderAndTurnAway()
    {
        Arena();
        Vector3[] nodes = Children(Find("KinfeNodes").transform).Select(k => k.position).ToArray();
        Leader collector = Rivals[0];
        collector.enabled = true;
        collector.transform.position = new Vector3(8, -7, 0);
        // The knife sits 3 to the collector's right. StartSearch makes it the target, the
        // collector holds it within 60 frames, and 20 frames later its next target is one of the
        // knife nodes.
        Transform knife = LooseKnifeAt(new Vector3(11, -7, 0));
        collector.StartSearch();
        Run("frames 1");
        Assert.Equal(knife.position, collector.searchPos);
        Run("frames 60");
        Assert.Equal(collector.center.transform, knife.parent);
        Run("frames 20");
        Assert.Contains(collector.searchPos, nodes);

        Leader walled = Rivals[1];
        walled.enabled = true;
        // With the rival at x 15.8, a target at x 20 is replaced by a knife node after one frame.
        walled.searchPos = new Vector3(20, 0, 0);
        walled.transform.position = new Vector3(15.8f, 0, 0);
        Run("frames 1");
        Assert.Contains(walled.searchPos, nodes);

        Arena(new Dictionary<string, string> { ["Level"] = "1" });
        // At Level 1, a rival with more than 6 knives placed 4 from the player targets a point
        // within 2 of the player.
        Leader hunter = Rivals.First(r => r.center.transform.childCount > 6);
        hunter.enabled = true;
        hunter.transform.position = new Vector3(4, 0, 0);
        hunter.StartSearch();
        Run("frames 1");
        Assert.True(Vector3.Distance(hunter.searchPos, Player.transform.position) < 2);

        Arena(new Dictionary<string, string> { ["Level"] = "1" });
        Leader defender = Rivals[2];
        // Facing a pressed player with 18 knives, a rival 4.5 away switches to defense and stops,
        // then moves at speed 5 again after 12 frames.
        Knives(Player.center, 18);
        Run("down 640 360", "frames 1");
        defender.enabled = true;
        defender.transform.position = new Vector3(4.5f, 0, 0);
        defender.StartSearch();
        Run("frames 1");
        Assert.Equal(KinfeState.defense, defender.center.state);
        Assert.Equal(0, defender.speed);
        Run("frames 12");
        Assert.Equal(5, defender.speed);
    }

    [Fact]
    public void StaticObstaclesStayAndMovingOnesShuttleAndTurnBack()
    {
        Arena();
        ObstacleControl[] obstacles = UnityEngine.Object.FindObjectsOfType<ObstacleControl>();
        ObstacleControl still = obstacles.First(o => o.state == ObstacleState.Normal);
        ObstacleControl mover = obstacles.First(o => o.state == ObstacleState.Move);
        Vector3 stillAt = still.transform.position;
        Vector3 from = mover.transform.position;
        Run("frames 300");
        Vector3 heading = mover.transform.position - from;
        // Over 300 frames the mover covers 1.5, while the static obstacle stays exactly in place.
        Assert.Equal(1.5f, heading.magnitude, 2);
        Assert.Equal(stillAt, still.transform.position);

        // An obstacle, then a wall, put across its way 0.05 ahead of it turns it back.
        foreach (Transform ahead in new[] { still.transform, Find("WallRight").transform })
        {
            // The blocker's x axis is turned along the heading before the blocker is placed 1.05
            // ahead of the mover's position.
            ahead.rotation = Quaternion.FromToRotation(Vector2.right, heading);
            ahead.position = mover.transform.position + heading.normalized * 1.05f;
            from = mover.transform.position;
            Run("frames 30");
            Vector3 back = mover.transform.position - from;
            // A negative dot product with the old heading means the mover has reversed. The
            // heading is then updated so the wall case checks against the new direction.
            Assert.True(back.x * heading.x + back.y * heading.y < 0);
            heading = back;
        }
    }
}
