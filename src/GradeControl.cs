/*
 * Shows the player's level panel from two saved values, the total in "Current" and the level index
 * in "Level", compared against the thresholds in the MyScriptsSaveData levels table. While the
 * total has reached the current threshold, it promotes the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class GradeControl : MonoBehaviour
{
    public Text nameText;           //等级名称
    public Text currentText;        //当前弑杀数
    public Text upGradeText;        //升级需要的数量
    private MyScriptsSaveData data; //配置文件
    private int currentLevel;       //当前等级   
    public Slider gradeSlide;       //进度条
    private int currentNum;         //当前玩家的杀戮数量
    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    /// <summary>
    /// 页面初始化
    /// </summary>
    void Init()
    {
        currentNum = PlayerPrefs.GetInt("Current");         //获取弑杀总数
        data = MyScriptsSaveData.GetManagerVars();          //获取配置文件
        currentLevel = PlayerPrefs.GetInt("Level");     //读取当前玩家等级

        if(currentLevel < data.levels.Length)
        {
            //当前名称
            nameText.text = data.levels[currentLevel].LevelName;        

            //当前数量
            currentText.text = currentNum + "/";                                

            //升级数量
            upGradeText.text = data.levels[currentLevel].LevelUpgradeNum.ToString();
        }

        //玩家当前的击杀数量如果大于升级大于数量，并且玩家等级没有达到最高等级则升级
        if (currentNum >= data.levels[currentLevel].LevelUpgradeNum && currentLevel < data.levels.Length - 1)
        {
            // Saving the next level and calling Init again makes Init reread it, so one Start can
            // climb several levels. With a total of 30 and thresholds 10, 25 and 50, level 0
            // becomes level 2.
            PlayerPrefs.SetInt("Level", currentLevel + 1);
            Init();
        }

        //进度条=玩家当前的击杀数除等级最大的击杀数
        float f1 = currentNum;
        float f2 = data.levels[currentLevel].LevelUpgradeNum;
        // Example: a total of 30 against a threshold of 50 sets the slider to 0.6.
        gradeSlide.value = f1 / f2;
    }

}
