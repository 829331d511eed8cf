/*
 * Runs the match HUD and the results screen. Each frame InGameControl checks
 * GameManager.instance.IsGameOver. Once it is set and the panel is still hidden, the player is
 * ranked by knife count, kill, rank and extra awards are worked out and added to the saved
 * "Current" total (capped at the top level's threshold), and the panel slides in. Until then it
 * declares victory as soon as no Leader is left. InKillNum, InTheKill and InKillHint show kill
 * popups from the static hint strings and schedule their hiding with Invoke.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class InGame : MonoBehaviour
{
    /// <summary>
    /// Awake assigns this only while it is empty. Unity's == counts a destroyed earlier instance as
    /// null, so the InGame of a reloaded scene takes over.
    /// </summary>
    public static InGame instance;  //ui页面对象
    private MyScriptsSaveData data; //配置文件对象
    public GameObject GameOverPanel;//结束界面
    public Text rangkText;          //名次说明
    public Text nameText;           //玩家名字
    public Text hintText;           //胜负提示
    public GameObject KillGame;     //击杀内容
    public Text awardKillText;      //击杀奖励说明
    public Text awardKillNum;       //击杀奖励分数
    public Text awardRankingText;   //名排奖励说明
    public Text awardRankingNum;    //名排奖励分数
    public GameObject awardRestGame;//额外奖励
    public Text awardRestText;      //额外奖励说明
    public Text awardRestNum;       //额外奖励分数
    
    /// <summary>
    /// One-based rank from ComputerRanking; it indexes rankStr as RankingNum - 1.
    /// </summary>
    private int RankingNum;

    public static string HintStr;  //胜负说明
    public static string KillHintStr;   //击杀提示1
    public static string KillHintStr1;  //击杀提示2

    //击杀动画提示
    public GameObject killImg;              
    public Image killHint;
    public Text killHintText1;
    public Text killHintText2;

    //余灭动画提示
    public GameObject theKillImg;
    public Text theKillText;

    public List<Sprite> DefeatSprites = new List<Sprite>();
    public List<Sprite> sprites = new List<Sprite>();
    public CenterPos center;

    private string[] rankStr;       //名次
    private string[] KillStr;       //击杀

    /// <summary>
    /// 雷达的指示器
    /// </summary>
    public GameObject Indicator;

    private Vector3 StartPos;
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        // Static fields outlive a scene load, so the result and kill hint texts are cleared for
        // each new match.
        HintStr = string.Empty;
        KillHintStr = string.Empty;
    }
    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    // Update is called once per frame
    void Update()
    {
        InGameControl();
    }

    /// <summary>
    /// 初始化游戏
    /// </summary>
    void Init()
    {
        // Needs an object named "Player" whose first child holds a CenterPos; KillNum and KinfeNum
        // are read from it.
        center = GameObject.Find("Player").transform.GetChild(0).GetComponent<CenterPos>();
        rankStr = new string[] { "No.1", "No.2", "No.3", "No.4", "No.5", "No.6", "No.7", "No.8", "No.9", "No.10", "No.11", "No.12", "No.13", "No.14" };
        // Indexed by kill count minus 2, so 2 kills gives "Double kill" and 5 gives "Penta kill".
        KillStr = new string[] {"Double kill","Triple kill","Quadra kill","Penta kill","Killing Spring",
        "Unstoppable","Dominating","GodLike","Legendary"};
        data = MyScriptsSaveData.GetManagerVars();
        Indicator.SetActive(true);
    }

    /// <summary>
    /// 按键按下页面跳转到开始界面
    /// </summary>
    public void NextGameClcik()
    {
        SceneManager.LoadScene(0);
        SoundController.Instance.PlayMusic("Btn");
    }

    /// <summary>
    /// 游戏界面的逻辑处理
    /// </summary>
    private void InGameControl()
    {
        //判断游戏是否结束
        if (GameManager.instance.IsGameOver && !GameOverPanel.activeSelf)
        {
            // Showing GameOverPanel at the end makes this branch false on later frames, so the
            // awards are added to the saved total once.
            SoundController.Instance.PlayMusic("Result");
            SoundController.Instance.CloseMusic("Hint");
            int KillAwardNum = 0;
            int RankAwardNum = 0;
            int RestNum = 0;

            nameText.text = PlayerPrefs.GetString("Name");

            //根据当前玩家数量得出玩家排名
            ComputerRanking();

            //名次赋值
            rangkText.text = rankStr[RankingNum - 1];

            //胜负提示
            hintText.text = HintStr;

            //击杀奖励
            if (center.KillNum >= 2 && center.KillNum <= 4)
            {
                // Kill award tiers: 2 to 4 kills give 2, 5 or 6 give 4, and 7 or more give 5. With
                // 0 or 1 kill, KillGame stays hidden.
                KillAwardNum = 2;
            }
            else if (center.KillNum > 4 && center.KillNum <= 6)
            {
                KillAwardNum = 4;
            }
            else if (center.KillNum > 6)
            {
                KillAwardNum = 5;
            }

            if (KillAwardNum != 0)
            {
                KillGame.SetActive(true);
                awardKillText.text = KillStr[center.KillNum - 2];
                awardKillNum.text = "+" + KillAwardNum;
            }

            //排名奖励
            switch (RankingNum)
            {
                // Rank award: first place 5, second 4, third 3, fourth 2, any lower place 1.
                case 1:
                    RankAwardNum = 5;
                    break;
                case 2:
                    RankAwardNum = 4;
                    break;
                case 3:
                    RankAwardNum = 3;
                    break;
                case 4:
                    RankAwardNum = 2;
                    break;
                default:
                    RankAwardNum = 1;
                    break;
            }
            awardRankingText.text = rankStr[RankingNum - 1];
            awardRankingNum.text = "+" + RankAwardNum;

            //额外奖励
            if (center.KinfeNum >= 100f && KillGame.activeSelf)
            {
                // The extra award needs at least 100 knives and the kill award shown, which means
                // at least 2 kills.
                awardRestGame.SetActive(true);
                RestNum = 5;
                awardRestNum.text = "+" + RestNum;
                awardRestText.text = "WeaponMaster";
            }

            //数据保存

            int totalNum = PlayerPrefs.GetInt("Current");
            // Example: a saved total of 40 plus kill award 4, rank award 5 and no extra gives 49.
            totalNum += KillAwardNum + RankAwardNum + RestNum;

            // Keeps the saved total no higher than the last level's LevelUpgradeNum, which
            // GradeControl uses as the final threshold.
            if (totalNum >= data.levels[data.levels.Length - 1].LevelUpgradeNum)
            {
                totalNum = data.levels[data.levels.Length - 1].LevelUpgradeNum;
            }
            PlayerPrefs.SetInt("Current", totalNum);


            //游戏结束的界面处理：
            Indicator.SetActive(false);
            GameOverPanel.SetActive(true);
            // Tweens the panel's position to the screen centre, in pixels, over 0.3 s.
            GameOverPanel.transform.DOMove(new Vector3(Screen.width / 2, Screen.height / 2), 0.3f);

        }
        else
        {
            //当场景上小怪被击杀完毕的判断
            Leader[] leaders = FindObjectsOfType<Leader>();
            // No Leader left means the player won; setting IsGameOver makes the next frame take
            // the results branch.
            if (leaders.Length <= 0)
            {
                //胜利
                HintStr = "Victory！";
                GameManager.instance.IsGameOver = true;
            }
        }
    }

    /// <summary>
    /// 电脑排名
    /// </summary>
    private void ComputerRanking()
    {
        // A bubble sort orders leaders by knife count, largest first. The player's rank is then
        // one more than the index of the first leader holding strictly fewer knives. Example:
        // leaders with 12, 8 and 3 and a player with 8 give rank 3, since a tie ranks the player
        // below.
        Leader[] leaders = FindObjectsOfType<Leader>();
        //排名变化是根据当前匕首的数量
        if (center.KinfeNum != 0)
        {
            for (int i = 0; i < leaders.Length; i++)
            {
                for (int j = leaders.Length - 1; j > 0; j--)
                {
                    if (leaders[j].center.KinfeNum > leaders[j - 1].center.KinfeNum)
                    {
                        Leader t = leaders[j];
                        leaders[j] = leaders[j - 1];
                        leaders[j - 1] = t;
                    }
                }
            }
            //判断排行
            for (int i = 0; i < leaders.Length; i++)
            {
                if (center.KinfeNum > leaders[i].center.KinfeNum)
                {
                    RankingNum = i + 1;
                    break;
                }
            }

            // With no leaders the search loop does not run, so the player is first.
            if (leaders.Length == 0)
            {
                RankingNum = 1;
            }

            // Still 0 means every leader has at least as many knives, so the player is last.
            if (RankingNum == 0)
            {
                RankingNum = leaders.Length + 1;
            }
        }
        else
        {
            // A player with no knives is placed last without sorting.
            RankingNum = leaders.Length + 1;
        }
    }

    /// <summary>
    /// 击杀动画提示
    /// </summary>
    public void InKillNum()
    {
        if (!GameManager.instance.IsGameOver)
        {
            killImg.SetActive(true);
            // sprites is indexed like KillStr, so 2 kills shows its first sprite.
            if (center.KillNum >= 2)
            {
                //根据玩家杀死的敌人数改变击杀提示图片
                killImg.GetComponent<Image>().sprite = sprites[center.KillNum - 2];
            }

            // Invoke delays use scaled time, so the popups stay up longer while time is paused. A
            // later kill restarts the 2 s.
            CancelInvoke(nameof(InvokKillNum));
            Invoke(nameof(InvokKillNum), 2);
        }
    }

    /// <summary>
    /// 余灭动画
    /// </summary>
    public void InTheKill()
    {
        if (!GameManager.instance.IsGameOver)
        {
            theKillImg.SetActive(true);
            // There is no CancelInvoke here, so after several calls the popup hides 1.5 s after
            // the first one.
            Invoke(nameof(InvokTheKill), 1.5f);
        }
    }

    /// <summary>
    /// 击杀提示信息
    /// </summary>
    public void InKillHint()
    {
        if (!GameManager.instance.IsGameOver)
        {
            // The start position is saved while the hint is hidden, so OnAniComplete can put it
            // back for the next kill; a kill while it shows keeps the saved one.
            if (!killHint.gameObject.activeSelf)
            {
                StartPos = killHint.transform.position;
            }
            killHint.gameObject.SetActive(true);
            killHintText1.text = KillHintStr;
            killHintText2.text = KillHintStr1;
            // Slides the hint to 145 px below the top in 0.3 s. 1.5 s after the last kill it leaves
            // to the right and then resets.
            killHint.rectTransform.DOMove(new Vector2(Screen.width / 2, Screen.height - 145), 0.3f);
            CancelInvoke(nameof(InvokKillHint));
            Invoke(nameof(InvokKillHint), 1.5f);
        }
    }

    /// <summary>
    /// Invoked by name from InKillNum to hide the kill image.
    /// </summary>
    void InvokKillNum()
    {
        killImg.SetActive(false);
    }

    void InvokTheKill()
    {
        theKillImg.SetActive(false);
    }

    void InvokKillHint()
    {
        // Slides the hint off to 1.8 times the screen width, 80 px below the top, in 0.3 s;
        // OnAniComplete runs when the tween ends.
        Tweener tweener = killHint.rectTransform.DOMove(new Vector2(Screen.width * 1.8f, Screen.height - 80), 0.3f);
        tweener.OnComplete(OnAniComplete);
    }

    void OnAniComplete()
    {
        // Restoring the saved position and hiding the hint lets the next InKillHint save the same
        // start point again.
        killHint.transform.position = StartPos;
        killHint.gameObject.SetActive(false);
    }
}
