using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the host as the program does, with its own PlayerPrefs file and a fixed seed, and keeps
/// what the game prints.
/// </summary>
public abstract class HostFixture : IDisposable
{
    protected GameHost host;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly string prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

    protected HostFixture()
    {
        Environment.SetEnvironmentVariable("PLAYER_PREFS", prefsPath);
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(prefsPath);
    }

    /// <summary>A fresh start of the program: saved preferences as given, statics as a new process has them.</summary>
    protected GameHost Start(int scene = 0, bool android = false, Dictionary<string, string> prefs = null)
    {
        File.WriteAllLines(prefsPath, (prefs ?? new Dictionary<string, string>()).Select(p => p.Key + "\t" + p.Value));
        KinfeControl.IsSettingPos = true;
        CenterPos.isVibrate = false;
        CenterPos.vibrateFrames = 0;
        host = new GameHost(scene, android, 7);
        return host;
    }

    /// <summary>Runs the commands and returns what was printed meanwhile.</summary>
    protected string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (string c in commands)
        {
            host.Run(c);
        }
        return output.ToString().Substring(from);
    }

    protected string Printed => output.ToString();

    /// <summary>Starts a match and dismisses the first-play guide, as a new player would.</summary>
    protected void StartMatch(Dictionary<string, string> prefs = null)
    {
        Start(prefs: prefs);
        Run("click PlayBtn", "frames 2", "down 640 360", "frames 1", "up", "frames 1");
    }

    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild).ToList();
    protected static PlayerControl Player => UnityEngine.Object.FindObjectOfType<PlayerControl>();
    protected static List<Leader> Rivals => GameManager.instance.leaders.Select(l => l.GetComponent<Leader>()).ToList();
    /// <summary>The way a transform's x axis points, in degrees.</summary>
    protected static float Facing(Transform t)
    {
        Vector3 d = t.TransformDirection(Vector2.right);
        return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
    }
    protected static float Turn(float degrees) => ((degrees % 360) + 540) % 360 - 180;
    protected static string Text(string name) => Find(name).GetComponent<UnityEngine.UI.Text>().text;

    /// <summary>Gives a ring count knives, as the menu builds the player's.</summary>
    protected static void Knives(CenterPos center, int count)
    {
        for (int i = center.transform.childCount; i < count; i++)
        {
            UnityEngine.Object.Instantiate(MyScriptsSaveData.GetManagerVars().LeaderKinfe, center.transform).layer = center.gameObject.layer;
        }
        for (int i = count; i < center.transform.childCount; i++)
        {
            UnityEngine.Object.Destroy(center.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>A match whose rivals stand still out of the way, sound on; each case brings in the rivals it needs.</summary>
    protected void Arena(Dictionary<string, string> prefs = null)
    {
        prefs = prefs ?? new Dictionary<string, string>();
        prefs["Game"] = "1";
        prefs["Music"] = "1";
        StartMatch(prefs);
        for (int i = 0; i < Rivals.Count; i++)
        {
            Hold(Rivals[i], new Vector3(-14 + 4 * i, 5.25f, 0), KinfeState.defense);
        }
    }

    /// <summary>Keeps a rival still where it is put: its own play is not part of the case.</summary>
    protected static Leader Hold(Leader rival, Vector3 position, KinfeState state)
    {
        rival.enabled = false;
        rival.transform.position = position;
        rival.center.state = state;
        return rival;
    }
}
