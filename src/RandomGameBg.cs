/*
 * Gives a static handle to the background object, and swaps every child background sprite to one
 * picked at random from gameBgs.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomGameBg : MonoBehaviour
{

    public static RandomGameBg instance;//单例

    public List<Sprite> gameBgs = new List<Sprite>();//精灵集合

    private void Awake()
    {
        if (instance == null)
        {

            // Only the first instance registers, so a later copy cannot replace the handle.
            instance = this;
        }
    }

    /// <summary>
    /// 随机游戏背景
    /// </summary>
    public void RandomBg()
    {
        // The integer Random.Range excludes its upper bound, so index falls in 0..Count-1. With an
        // empty list it returns 0, and the indexing below throws if there are children.
        int index = Random.Range(0, gameBgs.Count);

        for (int i = 0; i < transform.childCount; i++)
        {
            // Every child gets the same sprite, so the whole backdrop changes as one.
            transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = gameBgs[index];
        }
    }
}
