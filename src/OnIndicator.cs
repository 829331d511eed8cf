/*
 * For the saved level, spawns one indicator under the first child for each of the level's leaders,
 * points it at the matching entry of GameManager.instance.leaders and sets its arrow icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnIndicator : MonoBehaviour
{
    public GameObject indicatorPrb;
    private MyScriptsSaveData data;
    public Sprite icon;//指示箭头图标

    private void Start()
    {

        int num = PlayerPrefs.GetInt("Level");
        data = MyScriptsSaveData.GetManagerVars();
        // Needs GameManager.instance.leaders to hold at least LevelLeader entries for this level.
        for (int i = 0; i < data.levels[num].LevelLeader; i++)
        {
            GameObject obj = Instantiate(indicatorPrb, transform.GetChild(0));
            obj.GetComponent<LocationIndicator>().TargetToIndicate = GameManager.instance.leaders[i];
            GameObject image = obj.transform.GetChild(0).gameObject;
            image.GetComponent<Image>().sprite = icon;
        }
    }
}
