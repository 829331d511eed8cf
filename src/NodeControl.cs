/*
 * Holds spawn and wander points as children of three parents: this object's own children for
 * blades, and the objects named LeaderNodes and ObstacleNodes found in Awake. The static instance
 * is also set in Awake, before any Start uses it.
 */
using UnityEngine;
using System.Collections.Generic;
/* 碰撞节点控制器--随机生成目标点
 * 生成领导人和刀子的位置节点集合
 * */
public class NodeControl : MonoBehaviour {

    public static NodeControl instance;

    GameObject LeaderNode;

    GameObject ObstacleNode;

    List<int> LeaderNums = new List<int>();
    List<int> ObNums = new List<int>();

    void Awake()
    {
        instance = this;
        Init();
    }
    /// <summary>
    /// 随机小刀反射区
    /// </summary>
	void Start () {
	   
	}
    /// <summary>
    /// 随机产生的Node
    /// </summary>
    /// <returns></returns>
    public Transform RandomOneKinfeNode()
    {
        int num = Random.Range(0, this.transform.childCount);
        return this.transform.GetChild(num);
    }
    /// <summary>
    /// Activates leaderNum inactive children at random and retries when it draws an active one, so
    /// it finishes only if that many are inactive.
    /// </summary>
    public void RandomKinfeNode(int leaderNum)
    {
        for (int i = 0; i < leaderNum; i++)
         {
		   int num = Random.Range(0, this.transform.childCount);
            //判断是否已产生
			if (this.transform.GetChild(num).gameObject.activeSelf)
			{
                i--;
			}
			else
			{
                this.transform.GetChild(num).gameObject.SetActive(true);
			}
        }
    }

    //从领导人节点获取随机位置
    public Transform RandomOneLeaderNode()
    {
        int num = 0;
        num = Random.Range(0, LeaderNode.transform.childCount);
        // Redraws while the index is in LeaderNums, restarting the check after each redraw, then
        // records it so each leader node is handed out once; an unused node must remain.
        for(int i=0;i<LeaderNums.Count;i++){
            if(num==LeaderNums[i]){
                num = Random.Range(0, LeaderNode.transform.childCount);
                i=-1;
            }
        }
        LeaderNums.Add(num);
        return LeaderNode.transform.GetChild(num);
    }

    /// <summary>
    /// 从障碍物节点获取随机位置
    /// </summary>
    /// <returns></returns>
    public Transform RandomOneObstacleNode()
    {
        int num = 0;
        num = Random.Range(0, ObstacleNode.transform.childCount);
        // Same scheme as above, using ObNums for obstacle nodes.
        for(int i=0;i<ObNums.Count;i++){
            if(num==ObNums[i]){
                num = Random.Range(0, ObstacleNode.transform.childCount);
                i=-1;
            }
        }
        ObNums.Add(num);
        return ObstacleNode.transform.GetChild(num);
    }

    void Init() {
        LeaderNode = GameObject.Find("LeaderNodes");
        ObstacleNode = GameObject.Find("ObstacleNodes");
    }
}
