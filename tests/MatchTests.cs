/*
 * Starts matches from the menu through the host fixture, with preferences, platform and pointer
 * input set per test. It checks the arena that Play builds, the first-match guide, dragging, the
 * camera and the layout of the knife ring. DragAndRelease is shared by the mouse and touch tests,
 * so both feed the same press, move and release sequence and expect the same results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Starting a match, the guide, moving, the ring.</summary>
public class MatchTests : HostFixture
{
    [Fact]
    public void PlayStartsTheLevelsMatch()
    {
        Start();
        Run("click PlayBtn", "frames 1");
        // With default preferences there are 3 rivals on distinct LeaderNodes positions with
        // distinct names. Rival i and its knives sit on layer Leader(i+1).
        List<Leader> rivals = Rivals;
        Assert.Equal(3, rivals.Count);
        Vector3[] nodes = Children(Find("LeaderNodes").transform).Select(n => n.position).ToArray();
        Assert.All(rivals, r => Assert.Contains(r.transform.position, nodes));
        Assert.Equal(3, rivals.Select(r => r.transform.position).Distinct().Count());
        Assert.Equal(3, rivals.Select(r => r.center.Name).Distinct().Count());
        for (int i = 0; i < 3; i++)
        {
            int layer = LayerMask.NameToLayer("Leader" + (i + 1));
            Assert.Equal(layer, rivals[i].gameObject.layer);
            Assert.All(Children(rivals[i].center.transform), k => Assert.Equal(layer, k.gameObject.layer));
            Assert.InRange(rivals[i].center.transform.childCount, 2, 3);
        }
        Assert.Equal(2, Find("Obstacles").transform.childCount);
        Assert.Equal(4, Children(Find("KinfeNodes").transform).Count(k => k.gameObject.activeSelf));
        Assert.Null(Find("MainPanel"));
        Assert.Equal(4, Find("Ranking").transform.childCount);
        Assert.Equal(3, Find("Arrows").transform.childCount);
        Assert.Equal("02:30", Text("Time"));
    }

    [Fact]
    public void RivalsTakeTheirTiersKnives()
    {
        Start(prefs: new Dictionary<string, string> { ["Game"] = "1", ["Level"] = "2" });
        Run("click PlayBtn", "frames 1");
        // Game 1 and Level 2 give five rivals with tiers 0, 0, 1, 1, 2. Each tier's knife range is
        // indexed by levelNum, so tier 1 holds 6 to 11.
        Assert.Equal(new[] { 0, 0, 1, 1, 2 }, Rivals.Select(r => r.levelNum));
        int[][] ranges = { new[] { 2, 3 }, new[] { 6, 11 }, new[] { 8, 13 } };
        Assert.All(Rivals, r => Assert.InRange(r.center.transform.childCount, ranges[r.levelNum][0], ranges[r.levelNum][1]));
        Assert.Equal(2, Children(Find("KinfeNodes").transform).Count(k => k.gameObject.activeSelf));
    }

    [Fact]
    public void FirstMatchShowsTheGuideWithTimeStoppedUntilThePress()
    {
        Start();
        Run("click PlayBtn", "frames 30");
        Assert.True(Find("GuidancePanel").activeSelf);
        // A time scale of 0 keeps the clock at 02:30 and the player at the origin through the 30
        // frames.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("02:30", Text("Time"));
        Assert.Equal(Vector3.zero, Player.transform.position);
        // The press hides the guide, saves Game as 1 so that later matches skip the guide, and
        // restores time scale 1.
        Run("down 640 360", "frames 1");
        Assert.Null(Find("GuidancePanel"));
        Assert.Equal(1, PlayerPrefs.GetInt("Game"));
        Assert.Equal(1, Time.timeScale);

        Start(prefs: new Dictionary<string, string> { ["Game"] = "1" });
        Run("click PlayBtn", "frames 2");
        Assert.Null(Find("GuidancePanel"));
        Assert.Equal(1, Time.timeScale);
    }

    void DragAndRelease()
    {
        // A press at the screen center, 640 by 360 on 1280 by 720, followed by a 5-pixel move,
        // leaves the player still but sets the attack stance.
        Run("down 640 360", "frames 1", "move 645 360", "frames 10");
        Assert.Equal(Vector3.zero, Player.transform.position);
        Assert.Equal(KinfeState.attack, Player.center.state);
        // Moving 160 pixels right drives the player along x only, to between 2 and 2.6 in 30
        // frames. While pressed, the camera size is 6 plus 0.05 per knife.
        Run("move 800 360", "frames 30");
        Assert.InRange(Player.transform.position.x, 2f, 2.6f);
        Assert.Equal(0, Player.transform.position.y, 3);
        Assert.Equal(6 + Player.center.KinfeNum * 0.05f, Camera.main.orthographicSize, 2);
        Run("up", "frames 1");
        Assert.Equal(KinfeState.defense, Player.center.state);
    }

    [Fact]
    public void DraggingMovesThePlayerAndTheCameraFollowsAndZooms()
    {
        StartMatch();
        DragAndRelease();
        // After release the camera trails the player by less than 1 on x, and 30 frames later the
        // size is back to 5 plus 0.05 per knife, 5.3 for six knives.
        Assert.InRange(Camera.main.transform.position.x, Player.transform.position.x - 1, Player.transform.position.x);
        Run("frames 30");
        Assert.Equal(5 + Player.center.KinfeNum * 0.05f, Camera.main.orthographicSize, 2);
    }

    [Fact]
    public void TouchMovesThePlayerOnAndroid()
    {
        Start(android: true);
        // The first press and release dismiss the guide, so DragAndRelease starts from a running
        // match.
        Run("click PlayBtn", "frames 2", "down 640 360", "frames 1", "up", "frames 1");
        DragAndRelease();
        Assert.Equal(0, Player.transform.position.z);
    }

    static float Angle(Vector3 v) => Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;

    [Fact]
    public void KnivesSpinEvenlyOnARingThatGrowsWithTheCount()
    {
        StartMatch();
        Transform center = Player.center.transform;
        float before = Facing(center);
        Run("frames 1");
        // One frame turns the ring clockwise by 3 degrees plus 0.03 per knife, which is 3.18 for
        // six knives.
        Assert.Equal(-(3 + 6 * 0.03f), Turn(Facing(center) - before), 2);
        List<Transform> knives = Children(center).ToList();
        for (int i = 0; i < knives.Count; i++)
        {
            Vector3 local = knives[i].localPosition;
            Assert.Equal(1.24f, new Vector2(local.x, local.y).magnitude, 3);
            // Six knives sit 1.24 from the center, 60 degrees apart, each facing -90 + 60i
            // relative to the center. Pressing swings them to -180 + 60i within 2 frames.
            Assert.Equal(0, Turn(Angle(local) - i * 60 * 3.14f / 180 * Mathf.Rad2Deg), 1);
            Assert.Equal(0, Turn(Facing(knives[i]) - Facing(center) - (-90 + 60 * i)), 1);
        }
        Run("down 640 360", "frames 2");
        Assert.All(knives.Select((k, i) => Turn(Facing(k) - Facing(center) - (-180 + 60 * i))), d => Assert.Equal(0, d, 1));

        Knives(Player.center, 60);
        Run("frames 20");
        // With 60 knives the ring radius grows to 3.2 within 20 frames.
        Assert.All(Children(center), k => Assert.Equal(3.2f, new Vector2(k.localPosition.x, k.localPosition.y).magnitude, 3));
    }
}
