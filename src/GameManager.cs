/*
 * Builds a level each time the object is enabled. Awake reads the saved level index and the save
 * data. OnEnable then spawns leaders with knife rings sized by difficulty tier, places obstacles
 * and asks NodeControl for free knives. Counts and tier quotas come from data.levels at the saved
 * index, so that index must lie within the array, and NodeControl.instance must exist when
 * OnEnable runs.
 */
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;
    public bool IsPlay;
    public bool IsGameOver;
    public bool IsWin;
    int LevelNum; 
    public List<GameObject> leaders = new List<GameObject>();
    public Transform Obstacle;
    public List<string> nameList = new List<string>();
    public MyScriptsSaveData data;
    private void Awake()
    {
        // Only the first manager claims the static slot; later ones keep running without replacing
        // it.
        if (instance == null)
        {
            instance = this;
        }
        // A missing key reads as 0, the first level.
        LevelNum = PlayerPrefs.GetInt("Level");
        data = MyScriptsSaveData.GetManagerVars();
    }
    void Start()
    {

    }

    void OnEnable()
    {
        Init();
        GameObject.Find("Player").GetComponent<PlayerControl>().enabled = true;
        int LevelLeaderNum = data.levels[LevelNum].LevelLeader;
        int LevelObstacleNum = data.levels[LevelNum].LevelObstacle;
        int diffOneCount = 0, diffTwoCount = 0, diffThrCount = 0;


        for (int i = 0; i < LevelLeaderNum; i++)
        {
            GameObject p1 = Instantiate(data.LeaderPrb);
            // The name doubles as the layer name, so layers Leader1, Leader2 and so on must exist.
            string name = "Leader" + (i + 1);
            leaders.Add(p1);
            p1.name = name;
            p1.transform.position = NodeControl.instance.RandomOneLeaderNode().position;
            p1.layer = LayerMask.NameToLayer(name);
            p1.transform.GetChild(0).gameObject.layer = LayerMask.NameToLayer(name);
            // Drawing and then removing a name keeps display names unique, so nameList needs at
            // least as many entries as there are leaders.
            int random = Random.Range(0, nameList.Count);
            p1.GetComponent<Leader>().center.Name = nameList[random];
            nameList.RemoveAt(random);
            // One sprite is chosen per leader and shared by all of its knives.
            int spriteIndex = Random.Range(0,data.sprites.Length);
            // Tiers fill in order: with DiffOne 2 and DiffTwo 1, leaders 1 and 2 get tier 0 and
            // leader 3 gets tier 1. Leaders beyond all three quotas get no knives and keep their
            // default levelNum.
            if (diffOneCount < data.levels[LevelNum].LevelDiffOneNum)
            {
                // Integer Random.Range excludes the maximum, so this tier gets 2 or 3 knives; the
                // later tiers get 6–11 and 8–13.
                int kinfeCount = Random.Range(2, 4);
                for (int j = 0; j < kinfeCount; j++)
                {
                    GameObject g = Instantiate(data.LeaderKinfe, p1.transform.GetChild(0));
                    g.GetComponent<SpriteRenderer>().sprite = data.sprites[spriteIndex].KinfeSprite;
                    g.layer = LayerMask.NameToLayer(name);
                }
                p1.GetComponent<Leader>().levelNum = 0;
                diffOneCount++;
            }
            else if (diffTwoCount < data.levels[LevelNum].LevelDiffTwoNum)
            {
                int kinfeCount = Random.Range(6, 12);
                for (int j = 0; j < kinfeCount; j++)
                {
                    GameObject g = Instantiate(data.LeaderKinfe, p1.transform.GetChild(0));
                    g.GetComponent<SpriteRenderer>().sprite = data.sprites[spriteIndex].KinfeSprite;
                    g.layer = LayerMask.NameToLayer(name);
                }
                p1.GetComponent<Leader>().levelNum = 1;
                diffTwoCount++;
            }
            else if (diffThrCount < data.levels[LevelNum].LevelDiffThrNum)
            {
                int kinfeCount = Random.Range(8, 14);
                for (int j = 0; j < kinfeCount; j++)
                {
                    GameObject g = Instantiate(data.LeaderKinfe, p1.transform.GetChild(0));
                    g.GetComponent<SpriteRenderer>().sprite = data.sprites[spriteIndex].KinfeSprite;
                    g.layer = LayerMask.NameToLayer(name);
                }
                p1.GetComponent<Leader>().levelNum = 2;
                diffThrCount++;
            }
        }
        for (int i = 0; i < LevelObstacleNum; i++)
        {
            // Yields 1 or 2, which picks either obstacle prefab with equal odds.
            switch (Random.Range(1, 3))
            {
                case 1:
                    GameObject p2 = Instantiate(data.ObstaclePrbOne, Obstacle);
                    p2.transform.position = NodeControl.instance.RandomOneObstacleNode().position;
                    break;
                case 2:
                    GameObject p3 = Instantiate(data.ObstaclePrbTwo, Obstacle);
                    p3.transform.position = NodeControl.instance.RandomOneObstacleNode().position;
                    break;

                default:
                    break;
            }
        }
        // Read again from PlayerPrefs: level 0 asks for 4 knives, and level 3 asks for 1.
        int KinfeNum= 4 - PlayerPrefs.GetInt("Level");
        NodeControl.instance.RandomKinfeNode(KinfeNum);
    }
    void Init()
    {
        // Appends on every OnEnable, so names from earlier enables stay in the list.
        for (int i = 0; i < data.nameStr.Length; i++)
        {
            nameList.Add(data.nameStr[i]);
        }
    }
}
