/*
 * Checks the in-match UI and its services after Arena builds a match with the player and three
 * rivals. Tests give knives, step frames and press keys, then read row positions, UI text,
 * transforms and the Printed log. Drag returns the player's x after a fixed drag. CallPlay
 * captures only the log text printed during a single action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SdkTools;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The match panel's ranking, radar and boost; sounds, analytics, the ads screen, the spinner.</summary>
public class PanelTests : HostFixture
{
    [Fact]
    public void RankingRowsShowNamesAndCountsInOrder()
    {
        Arena();
        // Gives the third rival 12 knives so that it must head the ranking.
        Knives(Rivals[2].center, 12);
        Run("frames 5");
        // Rows are ordered top to bottom by local y. Four distinct heights mean one row per
        // fighter. Child 0 of a row holds the knife count and child 2 holds the name.
        List<Transform> rows = Children(Find("Ranking").transform).OrderByDescending(r => r.localPosition.y).ToList();
        Assert.Equal(4, rows.Select(r => r.localPosition.y).Distinct().Count());
        List<(string, int)> shown = rows.Select(r => (r.GetChild(2).GetComponent<Text>().text, int.Parse(r.GetChild(0).GetComponent<Text>().text))).ToList();
        List<(string, int)> fighters = Rivals.Select(r => r.center).Append(Player.center).Select(c => (c.Name, c.transform.childCount)).ToList();
        // Counts must run in descending order. Comparing name-sorted pairs also checks every
        // fighter appears once with its count, while tied rows may appear in either order.
        Assert.Equal(fighters.OrderByDescending(f => f.Item2).Select(f => f.Item2), shown.Select(r => r.Item2));
        Assert.Equal(fighters.OrderBy(f => f.Item1), shown.OrderBy(r => r.Item1));
        Assert.Equal((Rivals[2].center.Name, 12), shown[0]);
    }

    [Fact]
    public void RadarArrowsPointAtTheirRivalsAndHideForTheDead()
    {
        Arena();
        Run("frames 1");
        Transform arrows = Find("Arrows").transform;
        Assert.Equal(3, arrows.childCount);
        for (int i = 0; i < 3; i++)
        {
            Transform arrow = arrows.GetChild(i);
            Assert.Same(Rivals[i].gameObject, arrow.GetComponent<LocationIndicator>().TargetToIndicate);
            // Offsets are measured from (640, 360). Each arrow must sit where its offset is 640
            // across or 360 up, and lie on the line toward its rival (zero cross product). It must
            // also face that angle to within one decimal place.
            Vector3 toRival = Camera.main.WorldToScreenPoint(Rivals[i].transform.position) - new Vector3(640, 360, 0);
            Vector3 toArrow = arrow.position - new Vector3(640, 360, 0);
            Assert.True(Math.Abs(Math.Abs(toArrow.x) - 640) < 0.01 || Math.Abs(Math.Abs(toArrow.y) - 360) < 0.01);
            Assert.Equal(0, toRival.x * toArrow.y - toRival.y * toArrow.x, 0);
            Assert.Equal(Mathf.Atan2(toRival.y, toRival.x) * Mathf.Rad2Deg, Facing(arrow), 1);
        }
        Leader dead = Rivals[0];
        // Enables the first rival's Leader component and moves it to x 1.6. After 100 frames the
        // first arrow's child is expected hidden while the second stays shown.
        dead.enabled = true;
        dead.transform.position = new Vector3(1.6f, 0, 0);
        Run("frames 100");
        Assert.False(arrows.GetChild(0).GetChild(0).gameObject.activeSelf);
        Assert.True(arrows.GetChild(1).GetChild(0).gameObject.activeSelf);
    }

    /// <summary>
    /// Presses at the center, optionally holds Boost, and drags 160 pixels right for ten frames. It
    /// reads the player's x before releasing, so nothing after the release counts toward the
    /// distance.
    /// </summary>
    float Drag(bool boosted)
    {
        Run("down 640 360", "frames 1");
        if (boosted)
        {
            Run("press Boost", "frames 1");
        }
        Run("move 800 360", "frames 10");
        float covered = Player.transform.position.x;
        Run("up", "release Boost", "frames 1");
        return covered;
    }

    [Fact]
    public void BoostDoublesTheSpeedWhileTheMeterDrainsAndRefills()
    {
        Arena();
        float plain = Drag(false);
        Arena();
        float boosted = Drag(true);
        // A boosted drag must cover exactly twice the plain distance, to two decimals.
        Assert.Equal(2 * plain, boosted, 2);

        Arena();
        Run("down 640 360", "frames 1", "press Boost", "move 800 360");
        // Waits up to ten frames for the meter to show 98%, so the frame counts below start from a
        // known point. Twelve boosted frames then drain it to 94%, one third of a percent per
        // frame.
        for (int i = 0; i < 10 && Text("BoostText") != "98%"; i++)
        {
            Run("frames 1");
        }
        Run("frames 12");
        Assert.Equal("94%", Text("BoostText"));
        Assert.Equal(0.94f, Find("BoostSlider").GetComponent<Slider>().value, 3);
        Run("release Boost", "frames 18");
        // Eighteen frames after release raise it from 0.94 to 0.952, about a fifth of the drain
        // rate. That is slow enough that 200 more frames still refill it to 100%.
        Assert.Equal(0.952f, Find("BoostSlider").GetComponent<Slider>().value, 3);
        Run("up", "frames 200");
        Assert.Equal("100%", Text("BoostText"));
    }

    [Fact]
    public void SoundsPlayByNameOnlyWhileSoundIsOn()
    {
        Start();
        SoundController sounds = SoundController.Instance;
        // PlayMusic prints one sound line, and PlayDefeatMusic loads its clip into defeatSource.
        // Once IsOpen is false, neither call prints anything.
        Assert.Equal("sound: Result\n", CallPlay(() => sounds.PlayMusic("Result")));
        sounds.CloseMusic("Bg");
        Assert.False(sounds.transform.Find("Bg").GetComponent<AudioSource>().isPlaying);
        Assert.Equal("sound: Hit2\n", CallPlay(() => sounds.PlayDefeatMusic("Hit2")));
        Assert.Equal("Hit2", sounds.defeatSource.clip.name);
        sounds.IsOpen = false;
        Assert.Equal("", CallPlay(() => sounds.PlayMusic("Result")) + CallPlay(() => sounds.PlayDefeatMusic("Hit1")));
    }

    /// <summary>
    /// Notes the log length, runs the action and returns only the newly printed text. Carriage
    /// returns are removed so comparisons hold for either line ending.
    /// </summary>
    string CallPlay(Action play)
    {
        int from = Printed.Length;
        play();
        return Printed.Substring(from).Replace("\r", "");
    }

    [Fact]
    public void AnalyticsStartWithTheSceneAndTrackEventsWithTheirLabel()
    {
        // Starting the scene initializes the reporter, sends an active event and opens an
        // analytics session. TrackEvent forwards its arguments under the "KnifeRings" label with
        // empty trailing fields, and also sends a native event with the name and value. Quitting
        // ends the session.
        Start();
        Assert.Contains("reporter: Init(", Printed);
        Assert.Contains("reporter: SendRealActiveEvent()", Printed);
        Assert.Contains("talkingdata: SessionStarted(", Printed);
        Assert.Contains("reporter: SendEvent(KnifeRings, win, level, 3, , )", CallPlay(() => ReporterManager.Instance.TrackEvent("win", "level", "3")));
        Assert.Contains("java: TrackFaceBookEvent(win, 3)", Printed);
        Assert.Contains("talkingdata: SessionStoped()", Run("quit"));
    }

    [Fact]
    public void AnInterstitialShowsOnlyAfterItsUnitIsLoaded()
    {
        // Scene 1 is the ads screen. An interstitial shows only after it is loaded, and showing
        // uses it up, so a second show reports none ready.
        Start(scene: 1);
        Assert.Contains("ads: no interstitial ad is ready", Run("click ShowInterstitialAdsBtn"));
        Assert.Contains("ads: interstitial YOUR_AD_UNIT_ID shown", Run("click LoadInterstitialAdsBtn", "click ShowInterstitialAdsBtn"));
        Assert.Contains("ads: no interstitial ad is ready", Run("click ShowInterstitialAdsBtn"));
    }

    [Fact]
    public void TheSpinnerTurnsFiveDegreesAFrame()
    {
        Start();
        Transform spinner = Find("Spinner").transform;
        // Over three frames the angle, passed through Turn, must change by -15, which is five
        // degrees per frame in the negative direction.
        float before = Facing(spinner);
        Run("frames 3");
        Assert.Equal(-15, Turn(Facing(spinner) - before), 2);
    }
}
