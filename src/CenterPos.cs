/*
 * Spins this object on each frame at a rate that grows with its child count. Once a GameManager
 * object exists, it records the first child's sprite name as its knife name.
 */
using DG.Tweening;
using UnityEngine;

public class CenterPos : MonoBehaviour
{
    public float turnSpeed = -3;
    public float KinfeNum;
    public string Name;
    public bool isCenterRig;
    public string kinfeName;
    public int KillNum;
    bool isSprites;
    public KinfeState state = KinfeState.defense;
    PlayerControl Player;
    Leader leader;
    [HideInInspector]
    public static float vibrateFrames;
    [HideInInspector]
    public static bool isVibrate;
    /// <summary>
    /// Set in Awake, so with several instances the last one to wake up is the one kept.
    /// </summary>
    public static CenterPos instance=null;
    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        Init();
    }
    void Init()
    {
    }
    void Update()
    {
        KinfeNum = transform.childCount;
        // Degrees per frame: 10 children give 3 + 0.3 = 3.3.
        turnSpeed = 3 + KinfeNum * 0.03f;
        if (isCenterRig)
        {
            // A centre rig jitters by a random angle instead of spinning steadily.
            float random = Random.Range(-1.5f, 1.5f);
            transform.Rotate(new Vector3(0, 0, random));
        }
        else
        {
            if (state == KinfeState.defense)
            {
                transform.Rotate(new Vector3(0, 0, -turnSpeed));

            }
            else
            {
                transform.Rotate(new Vector3(0, 0, -turnSpeed));

            }
        }
        if (!isSprites)
        {
            if (GameObject.Find("GameManager") != null)
            {
                // Needs a first child with a SpriteRenderer; isSprites stops this from running a
                // second time.
                kinfeName = transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name;
                isSprites = true;
            }

        }
    }
    public void ChildSetingPos()
    {
    }
}
public enum KinfeState
{
    defense,
    attack,
    normal
}
