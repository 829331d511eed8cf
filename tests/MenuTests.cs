/*
 * Drives the start menu through HostFixture and checks the results. Each test calls Start,
 * sometimes with seeded saved preferences, then sends Run commands such as "type", "click" and
 * "frames". It then checks PlayerPrefs, scene objects and the Printed log. Several tests call
 * Start more than once in a row to check a later launch under different saved preferences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The start menu: first launch, name, music, characters, grade and sign-in.</summary>
public class MenuTests : HostFixture
{
    /// <summary>
    /// Builds a preference map from alternating key and value strings, so Prefs("Level", "3",
    /// "Music", "0") maps Level to 3 and Music to 0. An odd trailing key is dropped because the
    /// range stops at Length / 2.
    /// </summary>
    static Dictionary<string, string> Prefs(params string[] pairs) =>
        Enumerable.Range(0, pairs.Length / 2).ToDictionary(i => pairs[2 * i], i => pairs[2 * i + 1]);

    /// <summary>
    /// The player's center transform; its children are the knives counted and inspected by the
    /// character tests.
    /// </summary>
    static Transform Ring => Player.center.transform;

    [Fact]
    public void FirstLaunchSetsDefaultsAndBuildsTheRing()
    {
        // Seeds non-default Level, Sprites and Music without a "Game" key. The asserts show that a
        // first launch resets those three to their defaults but keeps the saved Name.
        Start(prefs: Prefs("Level", "3", "Sprites", "2", "Music", "0", "Name", "Zed"));
        Assert.Equal(0, PlayerPrefs.GetInt("Level"));
        Assert.Equal(0, PlayerPrefs.GetInt("Sprites"));
        Assert.Equal(1, PlayerPrefs.GetInt("Music"));
        Assert.Equal("Zed", Find("NameInput").GetComponent<InputField>().text);
        // Exactly one SoundController must exist, and it starts the Bg track because Music was
        // forced back on.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<SoundController>());
        Assert.Contains("sound: Bg", Printed);
        // The default character gets a ring of six knives, all drawn with the first weapon sprite.
        Assert.Equal(6, Ring.childCount);
        Assert.All(Children(Ring), k => Assert.Equal("Weapons_0", k.GetComponent<SpriteRenderer>().sprite.name));
    }

    [Fact]
    public void PlaySavesTheTypedNameOrPlayer()
    {
        Start();
        Run("type NameInput Ann", "click PlayBtn");
        Assert.Equal("Ann", PlayerPrefs.GetString("Name"));
        Start();
        // Typing with no text leaves the field empty, so Play stores the fallback name "Player".
        Run("type NameInput", "click PlayBtn");
        Assert.Equal("Player", PlayerPrefs.GetString("Name"));
    }

    [Fact]
    public void MusicSwitchMutesAndUnmutes()
    {
        Start();
        // Switching music off must save 0, show CloseMusicBtn and stop the Bg source.
        Run("click OpenMusicBtn", "frames 1");
        Assert.Equal(0, PlayerPrefs.GetInt("Music"));
        Assert.True(Find("CloseMusicBtn").activeSelf);
        Assert.False(SoundController.Instance.transform.Find("Bg").GetComponent<AudioSource>().isPlaying);
        // Opening settings must print nothing, so it plays no sound.
        Assert.Equal("", Run("click SettingBtn"));
        Assert.Contains("sound: Bg", Run("click CloseMusicBtn"));
        Assert.Equal(1, PlayerPrefs.GetInt("Music"));
        Assert.Null(Find("CloseMusicBtn"));

        // With "Game" set, the launch is not a first launch, so the saved mute survives. The log
        // after the latest session start must contain no sound line.
        Start(prefs: Prefs("Game", "1", "Music", "0"));
        Assert.True(Find("CloseMusicBtn").activeSelf);
        Assert.DoesNotContain("sound:", Printed.Substring(Printed.LastIndexOf("talkingdata: SessionStarted")));
    }

    [Fact]
    public void CharacterChoiceWrapsReskinsAndPulsesTheCamera()
    {
        Start();
        // RightBtn selects character 1 and sets a background sprite. It also pulses the camera
        // from size 5 up to a peak of 7.5 and back within 12 frames.
        Run("click RightBtn");
        Assert.NotNull(Find("BgFar").GetComponent<SpriteRenderer>().sprite);
        float peak = 0;
        for (int i = 0; i < 12; i++)
        {
            Run("frames 1");
            peak = Math.Max(peak, Camera.main.orthographicSize);
        }
        Assert.Equal(7.5f, peak);
        Assert.Equal(5f, Camera.main.orthographicSize);
        // Knife count is six plus the character index. Character 1 has 7 knives; two LeftBtn
        // clicks go 1 to 0 and then wrap to 3, giving 9 knives and Role_3.
        Assert.Equal(7, Ring.childCount);
        Assert.All(Children(Ring), k => Assert.Equal("Weapons_1", k.GetComponent<SpriteRenderer>().sprite.name));
        Run("click LeftBtn", "frames 12", "click LeftBtn", "frames 12");
        Assert.Equal(9, Ring.childCount);
        Assert.Equal("Role_3", Player.GetComponent<SpriteRenderer>().sprite.name);
        // Browsing characters saves nothing; Sprites is written only when Play is clicked.
        Assert.Equal(0, PlayerPrefs.GetInt("Sprites"));
        Run("click PlayBtn");
        Assert.Equal(3, PlayerPrefs.GetInt("Sprites"));
    }

    [Fact]
    public void GradePromotesOverSeveralLevelsButNotPastTheLast()
    {
        // A launch with Current at 30 promotes across levels at once to Level 2, "Warrior", with a
        // next threshold of 45. The slider then shows 30 / 45, about 0.667.
        Start(prefs: Prefs("Game", "1", "Current", "30"));
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
        Assert.Equal("Warrior", Text("LevelName"));
        Assert.Equal("30/", Text("Current"));
        Assert.Equal("45", Text("UpGrade"));
        Assert.Equal(30f / 45, Find("GradeSlider").GetComponent<Slider>().value, 3);

        // Current at 100 stops at Level 4, "Legend", and the slider is full.
        Start(prefs: Prefs("Game", "1", "Current", "100"));
        Assert.Equal(4, PlayerPrefs.GetInt("Level"));
        Assert.Equal("Legend", Text("LevelName"));
        Assert.Equal(1f, Find("GradeSlider").GetComponent<Slider>().value);
    }

    /// <summary>
    /// A day counts as clickable only when the Button component is enabled and also interactable.
    /// </summary>
    static bool Clickable(string day)
    {
        Button b = Find(day).GetComponent<Button>();
        return b.enabled && b.interactable;
    }

    [Fact]
    public void SignInUnlocksOneDayEach24HoursThroughDaySeven()
    {
        // On a fresh sign-in only Day1 is clickable. Claiming it stores Index 0 and a non-empty
        // timestamp.
        Start();
        Assert.Equal(new[] { true, false, false }, new[] { "Day1", "Day2", "Day3" }.Select(Clickable));
        Run("click Day1");
        Assert.False(Clickable("Day1"));
        Assert.Equal(0, PlayerPrefs.GetInt("Index"));
        Assert.NotEqual("", PlayerPrefs.GetString("Time"));

        // Index holds the zero-based last claimed day. Twenty-three hours after a claim Day2 stays
        // locked; after 25 hours exactly Day2 opens.
        Start(prefs: Prefs("Index", "0", "Time", DateTime.Now.AddHours(-23).ToString()));
        Assert.False(Clickable("Day2"));

        Start(prefs: Prefs("Index", "0", "Time", DateTime.Now.AddHours(-25).ToString()));
        Assert.Equal(new[] { false, true, false }, new[] { "Day1", "Day2", "Day3" }.Select(Clickable));

        // With Index 5 after 25 hours, Day7 opens; claiming it sets Index to 6 and locks it.
        Start(prefs: Prefs("Index", "5", "Time", DateTime.Now.AddHours(-25).ToString()));
        Run("click Day7");
        Assert.Equal(6, PlayerPrefs.GetInt("Index"));
        Assert.False(Clickable("Day7"));
        Run("click ExitSignIn");
        Assert.Null(Find("SignInPanel"));
    }
}
