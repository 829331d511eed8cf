/*
 * Holds the match configuration as a ScriptableObject: a table of levels, a pool of rival names,
 * the playable characters with their starting knife counts, and the prefabs a match spawns. The
 * array initializers only give the values a newly created asset starts with, and Unity's
 * serializer replaces them with whatever the saved asset holds. GetManagerVars is the way in,
 * loading the asset by name from a Resources folder.
 */
using UnityEngine;

/// <summary>
/// Game configuration asset: the level table, the rivals' names, the playable characters and the
/// prefabs a match spawns. Loaded once through Resources.
/// </summary>
public class MyScriptsSaveData : ScriptableObject
{
    /// <summary>
    /// 等级配置：名称、升级所需数量、敌人数量、障碍物数量、三档敌人数量
    /// </summary>
    [System.Serializable]
    public class LevelData
    {
        public string LevelName;
        public int LevelUpgradeNum;
        public int LevelLeader;
        public int LevelObstacle;
        public int LevelDiffOneNum;
        public int LevelDiffTwoNum;
        public int LevelDiffThrNum;

        /// <summary>
        /// For example, "Warrior" needs 45 to level up and has 5 rivals, split 2+2+1 over the three
        /// tiers, and 3 obstacles.
        /// </summary>
        public LevelData(string name, int upgradeNum, int leader, int obstacle, int diffOne, int diffTwo, int diffThr)
        {
            LevelName = name;
            LevelUpgradeNum = upgradeNum;
            LevelLeader = leader;
            LevelObstacle = obstacle;
            LevelDiffOneNum = diffOne;
            LevelDiffTwoNum = diffTwo;
            LevelDiffThrNum = diffThr;
        }
    }

    /// <summary>
    /// 角色配置：飞刀图片、角色图片、动画、初始飞刀数量、是否解锁
    /// </summary>
    [System.Serializable]
    public class SpriteData
    {
        public Sprite KinfeSprite;
        public Sprite PlayerSprite;
        public RuntimeAnimatorController ani;
        public int KinfeNum;
        public bool IsLock;

        /// <summary>
        /// Only the knife count is set here, so the sprites and animator stay null and IsLock stays
        /// false until they are filled in on the asset.
        /// </summary>
        public SpriteData(int kinfeNum)
        {
            KinfeNum = kinfeNum;
        }
    }

    // The tiers of each level add up to its rivals.
    public LevelData[] levels = new LevelData[]
    {
        new LevelData("Novice", 10, 3, 2, 3, 0, 0),
        new LevelData("Fighter", 25, 4, 3, 2, 2, 0),
        new LevelData("Warrior", 45, 5, 3, 2, 2, 1),
        new LevelData("Master", 70, 6, 4, 2, 2, 2),
        new LevelData("Legend", 100, 7, 4, 2, 3, 2)
    };
    public string[] nameStr = new string[] { "Ace", "Blaze", "Cobra", "Dash", "Echo", "Fang", "Ghost", "Hawk", "Ivy", "Jinx" };
    public SpriteData[] sprites = new SpriteData[] { new SpriteData(6), new SpriteData(7), new SpriteData(8), new SpriteData(9) };

    public GameObject LeaderPrb;
    public GameObject ObstaclePrbOne;
    public GameObject ObstaclePrbTwo;
    public GameObject LeaderKinfe;

    /// <summary>
    /// 获取配置文件
    /// </summary>
    public static MyScriptsSaveData GetManagerVars()
    {
        // Resources.Load returns null when no asset of this name and type is found under a
        // Resources folder.
        return Resources.Load<MyScriptsSaveData>("MyScriptsSaveData");
    }
}
