using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The clock, victory, the result panel's rank and awards, and the way back to the menu.</summary>
public class EndTests : HostFixture
{
    /// <summary>
    /// Runs matches through the host fixture to their end and then reads the result panel's texts
    /// and the saved Current value. A match ends by the clock, by the player killing every rival,
    /// or by setting GameManager.instance.IsGameOver directly. Arena starts a fresh match with the
    /// given preferences. Run feeds host commands and returns what they printed, and the asserts
    /// search that output for sound lines.
    /// </summary>
    void RunUntilClock(string text)
    {
        for (int i = 0; i < 9000 && Text("Time") != text; i++)
        {
            Run("frames 1");
        }
        Assert.Equal(text, Text("Time"));
    }

    int LooseKnives => Children(Find("KinfeNodes").transform).Count(k => k.gameObject.activeSelf);

    [Fact]
    public void TheClockWarnsShrinksTheWallsAndEndsTheMatch()
    {
        Arena();
        Transform wall = Find("WallTop").transform;
        RunUntilClock("02:05");
        RunUntilClock("01:39");
        Assert.Equal("The map will be zoomed out in 10 minutes.", Text("TimeHint"));
        Assert.Contains("sound: Hint", Printed);
        // The loose knives on the map grow from 6 to 10 as the clock runs down, while WallTop
        // moves down in steps.
        Assert.Equal(6, LooseKnives);
        RunUntilClock("01:29");
        Assert.Null(Find("TimeHint"));
        Assert.Equal(7, LooseKnives);
        Assert.True(wall.position.y < 10.5f);
        RunUntilClock("01:05");
        Assert.InRange(wall.position.y, 8.5f, 8.6f);
        RunUntilClock("00:55");
        Assert.Equal(9, LooseKnives);
        RunUntilClock("00:25");
        Assert.Equal(10, LooseKnives);
        Assert.InRange(wall.position.y, 4.5f, 4.7f);
        RunUntilClock("00:09");
        Assert.Equal("Ten seconds till the game is over.", Text("TimeHint"));
        RunUntilClock("00:01");
        Run("frames 130");
        Assert.Equal("Time out！", Text("Hint"));
    }

    [Fact]
    public void KillingEveryRivalWinsAndTheResultLeadsBackToTheMenu()
    {
        Arena(new Dictionary<string, string> { ["Current"] = "3" });
        foreach (Leader rival in Rivals)
        {
            rival.enabled = true;
            // Each rival is moved 1.6 to the right of the player and given up to 30 frames to die,
            // then 90 more frames before the next one.
            rival.transform.position = new Vector3(1.6f, 0, 0);
            for (int i = 0; i < 30 && !rival.IsDead; i++)
            {
                Run("frames 1");
            }
            Run("frames 90");
        }
        Run("frames 30");
        Assert.Equal("Victory！", Text("Hint"));
        Assert.Equal("Player", Text("PlayerName"));
        Assert.Equal("No.1", Text("Rank"));
        Assert.Equal("Triple kill", Text("AwardKillText"));
        // 640, 360 is the middle of the default 1280 by 720 screen.
        Assert.Equal(new Vector3(640, 360, 0), Find("GameOverPanel").transform.position);
        // The saved 3 gains 5 for first place and 2 for the triple kill, giving 10.
        Assert.Equal(3 + 2 + 5, PlayerPrefs.GetInt("Current"));

        SoundController sounds = SoundController.Instance;
        Assert.Contains("sound: Btn", Run("click NextBtn", "frames 2"));
        Assert.NotNull(Find("MainPanel"));
        // After the menu scene loads, the same single SoundController is still the only one.
        Assert.Same(sounds, UnityEngine.Object.FindObjectsOfType<SoundController>().Single());
        Assert.Equal("10/", Text("Current"));
        Assert.Equal("Fighter", Text("LevelName"));
    }

    void EndWith(int playerKnives, int kills, string current = "0")
    {
        Arena(new Dictionary<string, string> { ["Current"] = current });
        // The first three rivals get 1, 2 and 4 knives and any others get one, so the player's own
        // count decides the rank against them.
        int[] rivalKnives = { 1, 2, 4 };
        for (int i = 0; i < Rivals.Count; i++)
        {
            Knives(Rivals[i].center, i < 3 ? rivalKnives[i] : 1);
        }
        Knives(Player.center, playerKnives);
        Player.center.KillNum = kills;
        // Two frames run with the new counts before the match is ended directly, and one more
        // frame fills the result panel the asserts read.
        Run("frames 2");
        GameManager.instance.IsGameOver = true;
        Run("frames 1");
    }

    [Fact]
    public void TheResultRanksByKnivesAndAddsTheCappedAwards()
    {
        // Three knives trail only the rival with 4, so second place gives +4 and three kills give
        // +2: 0 becomes 6.
        EndWith(3, 3);
        Assert.Equal("No.2", Text("Rank"));
        Assert.Equal("+4", Text("AwardRankNum"));
        Assert.Equal("+2", Text("AwardKillNum"));
        Assert.Null(Find("RestGame"));
        Assert.Equal(6, PlayerPrefs.GetInt("Current"));

        // 98 + 1 + 4 would be 103, but the saved value stops at 100.
        EndWith(0, 5, "98");
        Assert.Equal("No.8", Text("Rank"));
        Assert.Equal("+1", Text("AwardRankNum"));
        Assert.Equal("Penta kill", Text("AwardKillText"));
        Assert.Equal("+4", Text("AwardKillNum"));
        Assert.Equal(100, PlayerPrefs.GetInt("Current"));

        // First place and Unstoppable give 5 each, so WeaponMaster supplies the remaining 5 of the
        // 15.
        EndWith(100, 7);
        Assert.Equal("No.1", Text("Rank"));
        Assert.Equal("Unstoppable", Text("AwardKillText"));
        Assert.Equal("+5", Text("AwardKillNum"));
        Assert.Equal("WeaponMaster", Text("AwardRestText"));
        Assert.Equal(15, PlayerPrefs.GetInt("Current"));

        EndWith(5, 1);
        Assert.Equal("No.1", Text("Rank"));
        Assert.Null(Find("KillGame"));
        Assert.Equal(5, PlayerPrefs.GetInt("Current"));
    }
}
