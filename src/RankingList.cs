/*
 * Shows a live leaderboard. Init builds one row for the player, then one row for each leader of
 * the current level. Each frame, Update writes every combatant's knife count into its row and
 * bubble-sorts the rows by that count. The rows are reordered by sliding their screen positions,
 * not by changing their order in the hierarchy. As a result, a row's child index stays tied to its
 * combatant, while NumTextList holds the rows in on-screen rank order. Updates stop once the game
 * is over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RankingList : MonoBehaviour
{
    public GameObject rankItem;
    public Sprite icon;

    /// <summary>
    /// Count texts in current display order, top first; swaps reorder this list, never the
    /// transform children.
    /// </summary>
    private List<Text> NumTextList = new List<Text>();

    /// <summary>
    /// Set while two rows are mid-swap; swopPos1 and swopPos2 hold their starting positions, which
    /// become each other's targets.
    /// </summary>
    private bool IsSwop;
    private Vector2 swopPos1;
    Vector2 swopPos2;
    int levelNum;
    MyScriptsSaveData data;
    void Start()
    {

        data = MyScriptsSaveData.GetManagerVars();
        levelNum = PlayerPrefs.GetInt("Level");
        Init();


    }

    private void Update()
    {
        if (GameManager.instance.IsGameOver)
        {
            return;
        }
        for (int i = 0; i < NumTextList.Count; i++)
        {
            if (i == 0)
            {
                if (FindObjectOfType<PlayerControl>() != null)
                {
                    // With i equal to 0, GetChild(i).GetChild(i) is child 0 of row 0, the player's
                    // count text. The count shows 0 once no PlayerControl remains.
                    transform.GetChild(i).GetChild(i).GetComponent<Text>().text = FindObjectOfType<PlayerControl>().center.KinfeNum.ToString();
                }
                else
                {
                    transform.GetChild(i).GetChild(i).GetComponent<Text>().text = 0.ToString();
                }

            }
            else
            {
                // Row i belongs to leaders[i - 1], because row 0 is the player.
                transform.GetChild(i).GetChild(0).GetComponent<Text>().text = GameManager.instance.leaders[i - 1].GetComponent<Leader>().center.KinfeNum.ToString();
                RectTransform r1 = null;
                RectTransform r2 = null;

                // Bubble pass from the bottom row upward, comparing the parsed counts. For
                // example, with display counts [3, 5], j = 1 finds 5 > 3 and swaps the two rows.
                for (int j = NumTextList.Count - 1; j > 0; j--)
                {

                    if (int.Parse(NumTextList[j].text) > int.Parse(NumTextList[j - 1].text))
                    {
                        if (!IsSwop)
                        {
                            r1 = NumTextList[j].transform.parent.GetComponent<RectTransform>();
                            r2 = NumTextList[j - 1].transform.parent.GetComponent<RectTransform>();
                            swopPos1 = r1.anchoredPosition;
                            swopPos2 = r2.anchoredPosition;
                            IsSwop = true;
                        }



                        // Each step moves each row up to 2 units toward the other row's starting
                        // position.
                        r1.anchoredPosition = Vector2.MoveTowards(r1.anchoredPosition, swopPos2, 2f);
                        r2.anchoredPosition = Vector2.MoveTowards(r2.anchoredPosition, swopPos1, 2f);

                        if (r1.anchoredPosition == swopPos2 && r2.anchoredPosition == swopPos1)
                        {
                            IsSwop = false;
                            Text text = NumTextList[j];
                            NumTextList[j] = NumTextList[j - 1];
                            NumTextList[j - 1] = text;
                        }
                        else
                        {
                            // Offsets the loop's j--, so the same pair is stepped again. The slide
                            // keeps repeating within this frame until both rows arrive, and then
                            // their texts swap in NumTextList.
                            j++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 初始化排行榜界面
    /// </summary>
    private void Init()
    {
        // One more row than LevelLeader, for the player.
        for (int i = 0; i < data.levels[levelNum].LevelLeader + 1; i++)
        {
            GameObject obj = Instantiate(rankItem, transform);
            Text numText = obj.transform.GetChild(0).GetComponent<Text>();
            NumTextList.Add(numText);
            // Row 0 takes the player's current sprite and name. The other rows use the shared icon
            // and their leader's name.
            if (i == 0)
            {
                //图标
                obj.transform.GetChild(1).GetComponent<Image>().sprite = FindObjectOfType<PlayerControl>().gameObject.GetComponent<SpriteRenderer>().sprite;
                obj.transform.GetChild(2).GetComponent<Text>().text = FindObjectOfType<PlayerControl>().center.Name;  //名字
            }
            else
            {
                obj.transform.GetChild(1).GetComponent<Image>().sprite = icon;
                obj.transform.GetChild(2).GetComponent<Text>().text = GameManager.instance.leaders[i - 1].GetComponent<Leader>().center.Name;
            }
        }
    }
}
