using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The engine's part: the project's settings, the assets, scenes 0 and 1 as the inspector would
/// have set them, the frame loop at 1/60 s, and the typed commands. No game rule lives here.
/// </summary>
public class GameHost
{
    public const float FrameTime = 1f / 60;
    const float ArenaX = 16, ArenaY = 10;

    public float Seconds { get; private set; }

    readonly Dictionary<string, (UnityAction down, UnityAction up)> pointerHandlers = new Dictionary<string, (UnityAction, UnityAction)>();
    MyScriptsSaveData data;
    GameObject kinfePrb, soundsPrb, rankItemPrb, indicatorPrb;

    public GameHost(int scene = 0, bool android = false, int? seed = null)
    {
        EngineLoop.Reset();
        Application.platform = android ? RuntimePlatform.Android : RuntimePlatform.WindowsPlayer;
        Application.productName = "KnifeRings";
        Screen.width = 1280;
        Screen.height = 720;
        string[] layers = { "Player", "Normal", "Leader1", "Leader2", "Leader3", "Leader4", "Leader5", "Leader6", "Leader7" };
        Array.Clear(LayerMask.names);
        LayerMask.names[0] = "Default";
        LayerMask.names[5] = "UI";
        for (int i = 0; i < layers.Length; i++)
        {
            LayerMask.names[8 + i] = layers[i];
            Physics2D.IgnoreLayerCollision(8 + i, 8 + i);
        }
        if (seed.HasValue)
        {
            UnityEngine.Random.InitState(seed.Value);
        }
        BuildAssets();
        EngineLoop.RegisterScene(0, BuildGameScene);
        EngineLoop.RegisterScene(1, BuildAdsScene);
        EngineLoop.LoadScene(scene);
        // The first frame shows the scene before any input arrives, as the player would see it.
        Frames(1);
    }

    static GameObject Make(string name, Transform parent, Vector3 position, params Type[] types)
    {
        GameObject g = new GameObject(name, types);
        g.transform.parent = parent;
        g.transform.localPosition = position;
        return g;
    }
    static GameObject Ui(string name, Transform parent, params Type[] types) => Make(name, parent, Vector3.zero, types.Append(typeof(RectTransform)).ToArray());
    static Text Label(string name, Transform parent, string text = "")
    {
        Text t = Ui(name, parent, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }
    static Button Btn(string name, Transform parent, UnityAction onClick)
    {
        Button b = Ui(name, parent, typeof(Button)).GetComponent<Button>();
        b.onClick.AddListener(onClick);
        return b;
    }
    static Sprite Art(string name) => new Sprite { name = name };

    void BuildAssets()
    {
        foreach (Sprite s in Enumerable.Range(0, 4).Select(i => Art("Weapons_" + i)))
        {
            EngineLoop.AddResource("Weapons", s);
        }
        kinfePrb = EngineLoop.BuildAsset(() =>
        {
            GameObject g = new GameObject("Kinfe", typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(KinfeControl)) { tag = "Kinfe" };
            g.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 1);
            return g;
        });
        GameObject leaderPrb = EngineLoop.BuildAsset(() =>
        {
            GameObject g = new GameObject("Leader", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(Rigidbody2D), typeof(Leader)) { tag = "Leader" };
            g.GetComponent<Leader>().center = Make("Center", g.transform, Vector3.zero, typeof(CenterPos)).GetComponent<CenterPos>();
            g.transform.GetChild(0).gameObject.tag = "CenterPos";
            Make("Die", g.transform, Vector3.zero, typeof(SpriteRenderer), typeof(PlayerDie)).SetActive(false);
            return g;
        });
        GameObject Obstacle(string name, ObstacleState state) => EngineLoop.BuildAsset(() =>
        {
            GameObject g = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(Rigidbody2D), typeof(ObstacleControl)) { tag = "Obstacle" };
            g.GetComponent<ObstacleControl>().state = state;
            return g;
        });
        soundsPrb = EngineLoop.BuildAsset(() =>
        {
            GameObject g = new GameObject("Sounds", typeof(SoundController));
            SoundController sc = g.GetComponent<SoundController>();
            AudioSource Source(string name)
            {
                AudioSource a = Make(name, g.transform, Vector3.zero, typeof(AudioSource)).GetComponent<AudioSource>();
                a.clip = new AudioClip { name = name };
                return a;
            }
            foreach (string name in new[] { "Bg", "Btn", "Swicher", "Result", "Hint", "Defeat", "Die" })
            {
                Source(name);
            }
            sc.defeatSource = Source("DefeatSource");
            sc.loser = Source("Loser");
            sc.snicker = Source("Snicker");
            sc.aduios = new List<AudioClip> { new AudioClip { name = "Hit1" }, new AudioClip { name = "Hit2" } };
            return g;
        });
        rankItemPrb = EngineLoop.BuildAsset(() =>
        {
            GameObject g = Ui("RankItem", null);
            Label("Num", g.transform, "0");
            Ui("Icon", g.transform, typeof(Image));
            Label("Name", g.transform);
            return g;
        });
        indicatorPrb = EngineLoop.BuildAsset(() =>
        {
            GameObject g = Ui("Indicator", null, typeof(LocationIndicator));
            Ui("Arrow", g.transform, typeof(Image));
            return g;
        });
        data = ScriptableObject.CreateInstance<MyScriptsSaveData>();
        data.LeaderPrb = leaderPrb;
        data.ObstaclePrbOne = Obstacle("ObstacleOne", ObstacleState.Normal);
        data.ObstaclePrbTwo = Obstacle("ObstacleTwo", ObstacleState.Move);
        data.LeaderKinfe = kinfePrb;
        for (int k = 0; k < data.sprites.Length; k++)
        {
            data.sprites[k].KinfeSprite = Resources.LoadAll<Sprite>("Weapons")[k];
            data.sprites[k].PlayerSprite = Art("Role_" + k);
            data.sprites[k].ani = new RuntimeAnimatorController { name = "Role_" + k };
        }
        EngineLoop.AddResource("MyScriptsSaveData", data);
    }

    void BuildGameScene()
    {
        pointerHandlers.Clear();
        GameObject player = new GameObject("Player", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(PlayerControl));
        GameObject camera = Make("Main Camera", null, new Vector3(0, 0.5f, 0), typeof(Camera), typeof(CameraFlower));
        camera.tag = "MainCamera";
        camera.GetComponent<CameraFlower>().targetPos = player.transform;
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("TalkingData", typeof(TalkingDataBehaviour));
        new GameObject("Spinner", typeof(SpriteRenderer), typeof(CenterRotate));
        GameObject background = new GameObject("Background", typeof(RandomGameBg));
        background.GetComponent<RandomGameBg>().gameBgs = Enumerable.Range(0, 3).Select(i => Art("Bg_" + i)).ToList();
        Make("BgFar", background.transform, Vector3.zero, typeof(SpriteRenderer));
        Make("BgNear", background.transform, Vector3.zero, typeof(SpriteRenderer));

        player.tag = "Player";
        player.layer = LayerMask.NameToLayer("Player");
        PlayerControl control = player.GetComponent<PlayerControl>();
        control.enabled = false;
        GameObject center = Make("Center", player.transform, Vector3.zero, typeof(CenterPos));
        center.tag = "CenterPos";
        center.layer = player.layer;
        control.center = center.GetComponent<CenterPos>();
        control.ani = player.GetComponent<Animator>();
        Make("Die", player.transform, Vector3.zero, typeof(SpriteRenderer), typeof(PlayerDie)).SetActive(false);

        Transform obstacles = new GameObject("Obstacles").transform;
        GameObject manager = new GameObject("GameManager", typeof(GameManager));
        manager.GetComponent<GameManager>().Obstacle = obstacles;
        manager.SetActive(false);

        Transform kinfeNodes = new GameObject("KinfeNodes", typeof(NodeControl)).transform;
        for (int i = 0; i < 16; i++)
        {
            GameObject k = UnityEngine.Object.Instantiate(kinfePrb, kinfeNodes);
            k.transform.position = new Vector3(-13 + (i % 4) * 8.7f + (i / 4) % 2 * 2, -8 + (i / 4) * 5.3f, 0);
            k.layer = LayerMask.NameToLayer("Normal");
            k.GetComponent<BoxCollider2D>().isTrigger = true;
            k.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeAll;
            k.GetComponent<KinfeControl>().state = KinfeState.normal;
            k.SetActive(false);
        }
        Transform leaderNodes = new GameObject("LeaderNodes").transform;
        for (int i = 0; i < 8; i++)
        {
            Make("Node" + i, leaderNodes, new Vector3(-12 + (i % 4) * 8, i < 4 ? 6 : -6, 0));
        }
        Transform obstacleNodes = new GameObject("ObstacleNodes").transform;
        for (int i = 0; i < 10; i++)
        {
            Make("Node" + i, obstacleNodes, new Vector3(-12 + (i % 5) * 6, i < 5 ? 3 : -3, 0));
        }
        foreach ((string name, Vector3 pos, Vector2 size, Vector3 step) in new[]
        {
            ("WallTop", new Vector3(0, ArenaY + 0.5f, 0), new Vector2(2 * ArenaX + 2, 1), new Vector3(0, -2, 0)),
            ("WallBottom", new Vector3(0, -ArenaY - 0.5f, 0), new Vector2(2 * ArenaX + 2, 1), new Vector3(0, 2, 0)),
            ("WallLeft", new Vector3(-ArenaX - 0.5f, 0, 0), new Vector2(1, 2 * ArenaY + 2), new Vector3(2, 0, 0)),
            ("WallRight", new Vector3(ArenaX + 0.5f, 0, 0), new Vector2(1, 2 * ArenaY + 2), new Vector3(-2, 0, 0)),
        })
        {
            GameObject wall = Make(name, null, pos, typeof(BoxCollider2D), typeof(WallContral));
            wall.tag = "Wall";
            wall.GetComponent<BoxCollider2D>().size = size;
            WallContral w = wall.GetComponent<WallContral>();
            w.oneShrinkPos = pos + step;
            w.twoShrinkPos = pos + step * 2;
            w.threeShrinkPos = pos + step * 3;
        }

        Transform canvas = Ui("Canvas", null).transform;
        GameObject guidance = Ui("GuidancePanel", canvas);
        Label("GuidanceText", guidance.transform, "Press and drag to move");
        guidance.SetActive(false);
        control.guidancePanel = guidance;
        GameObject inGamePanel = BuildInGamePanel(canvas);

        GameObject mainPanel = Ui("MainPanel", canvas, typeof(MainManager));
        MainManager main = mainPanel.GetComponent<MainManager>();
        main.gameManager = manager;
        main.InGamePanel = inGamePanel;
        main.Sounds = soundsPrb;
        Btn("PlayBtn", mainPanel.transform, main.OnPlayClick);
        Btn("LeftBtn", mainPanel.transform, main.OnLeftClick);
        Btn("RightBtn", mainPanel.transform, main.OnRightClick);
        Btn("SettingBtn", mainPanel.transform, main.OnSettingClick);
        main.openBtn = Btn("OpenMusicBtn", mainPanel.transform, main.OnPlayMusicClick);
        main.closeBtn = Btn("CloseMusicBtn", mainPanel.transform, main.OnCloseMusicClick);
        main.nameText = Ui("NameInput", mainPanel.transform, typeof(InputField)).GetComponent<InputField>();
        GradeControl grade = Ui("Grade", mainPanel.transform, typeof(GradeControl)).GetComponent<GradeControl>();
        grade.nameText = Label("LevelName", grade.transform);
        grade.currentText = Label("Current", grade.transform);
        grade.upGradeText = Label("UpGrade", grade.transform);
        grade.gradeSlide = Ui("GradeSlider", grade.transform, typeof(Slider)).GetComponent<Slider>();
        SignInPanel signIn = Ui("SignInPanel", mainPanel.transform, typeof(SignInPanel)).GetComponent<SignInPanel>();
        Label("SignInTitle", signIn.transform, "Daily sign-in");
        Transform days = Ui("Days", signIn.transform).transform;
        for (int day = 1; day <= 7; day++)
        {
            int d = day;
            Btn("Day" + d, days, () => signIn.OnSignInClick(d));
        }
        Btn("ExitSignIn", signIn.transform, signIn.ExitSignInClick);
    }

    GameObject BuildInGamePanel(Transform canvas)
    {
        GameObject panel = Ui("InGamePanel", canvas, typeof(InGame));
        InGame inGame = panel.GetComponent<InGame>();
        Transform over = Ui("GameOverPanel", panel.transform).transform;
        over.localPosition = new Vector3(Screen.width / 2, -Screen.height, 0);
        inGame.GameOverPanel = over.gameObject;
        inGame.rangkText = Label("Rank", over);
        inGame.nameText = Label("PlayerName", over);
        inGame.hintText = Label("Hint", over);
        inGame.KillGame = Ui("KillGame", over);
        inGame.awardKillText = Label("AwardKillText", inGame.KillGame.transform);
        inGame.awardKillNum = Label("AwardKillNum", inGame.KillGame.transform);
        inGame.awardRankingText = Label("AwardRankText", over);
        inGame.awardRankingNum = Label("AwardRankNum", over);
        inGame.awardRestGame = Ui("RestGame", over);
        inGame.awardRestText = Label("AwardRestText", inGame.awardRestGame.transform);
        inGame.awardRestNum = Label("AwardRestNum", inGame.awardRestGame.transform);
        Btn("NextBtn", over, inGame.NextGameClcik);
        inGame.KillGame.SetActive(false);
        inGame.awardRestGame.SetActive(false);
        over.gameObject.SetActive(false);

        inGame.killImg = Ui("KillImg", panel.transform, typeof(Image));
        inGame.killImg.SetActive(false);
        inGame.killHint = Ui("KillHint", panel.transform, typeof(Image)).GetComponent<Image>();
        inGame.killHint.transform.localPosition = new Vector3(Screen.width / 2, Screen.height + 100, 0);
        inGame.killHintText1 = Label("KillHintText1", inGame.killHint.transform);
        inGame.killHintText2 = Label("KillHintText2", inGame.killHint.transform);
        inGame.killHint.gameObject.SetActive(false);
        inGame.theKillImg = Ui("TheKillImg", panel.transform, typeof(Image));
        inGame.theKillText = Label("TheKillText", inGame.theKillImg.transform);
        inGame.theKillImg.SetActive(false);
        inGame.sprites = Enumerable.Range(2, 9).Select(i => Art("Kill_" + i)).ToList();

        GameObject indicator = Ui("Indicator", panel.transform, typeof(OnIndicator));
        OnIndicator onIndicator = indicator.GetComponent<OnIndicator>();
        onIndicator.indicatorPrb = indicatorPrb;
        onIndicator.icon = Art("Arrow");
        Ui("Arrows", indicator.transform);
        inGame.Indicator = indicator;

        RankingList ranking = Ui("Ranking", panel.transform, typeof(RowLayout), typeof(RankingList)).GetComponent<RankingList>();
        ranking.rankItem = rankItemPrb;
        ranking.icon = Art("RivalIcon");
        GameObject time = Ui("Time", panel.transform, typeof(Text), typeof(Timetime));
        Text hint = Label("TimeHint", time.transform);
        hint.gameObject.SetActive(false);
        time.GetComponent<Timetime>().hintText = hint;
        SpeedUpBtn boost = Ui("Boost", panel.transform, typeof(SpeedUpBtn)).GetComponent<SpeedUpBtn>();
        boost.speedSlider = Ui("BoostSlider", boost.transform, typeof(Slider)).GetComponent<Slider>();
        boost.speedSlider.value = 1;
        boost.speedText = Label("BoostText", boost.transform, "100%");
        pointerHandlers["Boost"] = (boost.OnBtnDownClick, boost.OnBtnUpClick);
        panel.SetActive(false);
        return panel;
    }

    void BuildAdsScene()
    {
        Make("Main Camera", null, Vector3.zero, typeof(Camera)).tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem));
        Transform canvas = Ui("Canvas", null).transform;
        TestAds ads = new GameObject("TestAds", typeof(TestAds)).GetComponent<TestAds>();
        ads.LoadRewardAdsBtn = Ui("LoadRewardAdsBtn", canvas, typeof(Button)).GetComponent<Button>();
        ads.ShowRewardAdsBtn = Ui("ShowRewardAdsBtn", canvas, typeof(Button)).GetComponent<Button>();
        ads.ShowBannerAds = Ui("ShowBannerAds", canvas, typeof(Button)).GetComponent<Button>();
        ads.LoadInterstitialAdsBtn = Ui("LoadInterstitialAdsBtn", canvas, typeof(Button)).GetComponent<Button>();
        ads.ShowInterstitialAdsBtn = Ui("ShowInterstitialAdsBtn", canvas, typeof(Button)).GetComponent<Button>();
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineLoop.Step(FrameTime);
            Seconds += Time.deltaTime;
        }
    }

    /// <summary>Runs one command line; false after quit.</summary>
    public bool Run(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        string arg = words.Length > 1 ? words[1] : null;
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "frames":
                    Frames(arg == null ? 1 : int.Parse(arg));
                    break;
                case "down":
                    EngineLoop.Press(new Vector2(Number(1), Number(2)));
                    break;
                case "move":
                    EngineLoop.MovePointer(new Vector2(Number(1), Number(2)));
                    break;
                case "up":
                    EngineLoop.Release();
                    break;
                case "click":
                    Click(arg);
                    break;
                case "press":
                case "release":
                    GameObject target = GameObject.Find(arg ?? "");
                    if (target == null || !pointerHandlers.ContainsKey(arg))
                    {
                        Console.WriteLine($"no pointer handler on {arg}");
                        break;
                    }
                    (words[0] == "press" ? pointerHandlers[arg].down : pointerHandlers[arg].up)();
                    break;
                case "type":
                    InputField field = GameObject.Find(arg ?? "")?.GetComponent<InputField>();
                    if (field == null)
                    {
                        Console.WriteLine($"no input field {arg}");
                        break;
                    }
                    field.text = string.Join(" ", words.Skip(2));
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    EngineLoop.Quit();
                    return false;
                default:
                    Console.WriteLine($"unknown command: {words[0]}");
                    break;
            }
        }
        catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
        {
            Console.WriteLine($"bad arguments: {line}");
        }
        return true;
    }

    /// <summary>As the event system would: the button becomes the selected object, then its onClick runs.</summary>
    void Click(string name)
    {
        Button button = UnityEngine.Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == name);
        if (button == null || !button.enabled || !button.interactable)
        {
            Console.WriteLine($"no clickable button {name}");
            return;
        }
        EventSystem.current.SetSelectedGameObject(button.gameObject);
        button.onClick.Invoke();
    }

    static string At(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", p.x, p.y);

    void Show()
    {
        Camera camera = Camera.main;
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "time {0:0.00} s, timeScale {1}", Seconds, Time.timeScale));
        if (camera != null)
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "camera {0} size {1:0.00}", At(camera.transform.position), camera.orthographicSize));
        }
        PlayerControl player = UnityEngine.Object.FindObjectOfType<PlayerControl>();
        if (player != null)
        {
            Console.WriteLine($"player {player.name} \"{player.center.Name}\" {At(player.transform.position)} knives {player.center.transform.childCount} {player.center.state} {(player.IsDead ? "dead" : "alive")}");
        }
        foreach (GameObject g in GameManager.instance != null ? GameManager.instance.leaders : new List<GameObject>())
        {
            Leader leader = g.GetComponent<Leader>();
            Console.WriteLine($"rival {g.name} \"{leader.center.Name}\" {At(g.transform.position)} knives {leader.center.transform.childCount} tier {leader.levelNum} {(leader.IsDead || !g.activeSelf ? "dead" : "alive")}");
        }
        RankingList ranking = UnityEngine.Object.FindObjectOfType<RankingList>();
        if (ranking != null)
        {
            IEnumerable<Transform> rows = Enumerable.Range(0, ranking.transform.childCount).Select(ranking.transform.GetChild).OrderByDescending(r => r.localPosition.y);
            Console.WriteLine("ranking: " + string.Join(", ", rows.Select(r => r.GetChild(2).GetComponent<Text>().text + " " + r.GetChild(0).GetComponent<Text>().text)));
        }
        KinfeControl[] loose = UnityEngine.Object.FindObjectsOfType<KinfeControl>().Where(k => k.transform.parent == null || k.transform.parent.GetComponent<CenterPos>() == null).ToArray();
        Console.WriteLine($"loose knives {loose.Length}: " + string.Join(" ", loose.Select(k => At(k.transform.position))));
        ObstacleControl[] obstacles = UnityEngine.Object.FindObjectsOfType<ObstacleControl>();
        Console.WriteLine($"obstacles {obstacles.Length}: " + string.Join(" ", obstacles.Select(o => o.name + " " + At(o.transform.position))));
        foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine($"text {t.name}: {t.text}");
        }
        foreach (InputField f in UnityEngine.Object.FindObjectsOfType<InputField>())
        {
            Console.WriteLine($"input {f.name}: {f.text}");
        }
        foreach (Image i in UnityEngine.Object.FindObjectsOfType<Image>().Where(i => i.sprite != null))
        {
            Console.WriteLine($"image {i.name}: {i.sprite.name}");
        }
        foreach (Slider s in UnityEngine.Object.FindObjectsOfType<Slider>())
        {
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "slider {0}: {1:0.00}", s.name, s.value));
        }
        Console.WriteLine("buttons: " + string.Join(" ", UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled && b.interactable).Select(b => b.name)));
    }
}

/// <summary>
/// The Ranking panel's layout, as the scene has it: each row, once, when it is added, one row height
/// below the last. Put before RankingList on the panel, it places them in the frame RankingList adds
/// them, before that script's first Update; its own swaps then stand.
/// </summary>
public class RowLayout : MonoBehaviour
{
    const float RowHeight = 40;
    int placed;

    void Update()
    {
        for (; placed < transform.childCount; placed++)
        {
            ((RectTransform)transform.GetChild(placed)).anchoredPosition = new Vector2(0, -RowHeight * placed);
        }
    }
}
