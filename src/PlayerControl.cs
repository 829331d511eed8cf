/*
 * Moves the player's character and keeps its CenterPos, animation and camera in step. Once IsDead
 * is set, Update only runs IsDie. Otherwise it runs AniJudge, then the touch handler on Android
 * and iOS or the mouse handler elsewhere. Pressing switches the CenterPos state to attack and
 * zooms out with CameraUp. Dragging past 0.2 units moves the character toward the pointer while
 * keeping the grab offset. Releasing returns to defense and starts CameraDown. Touching a loose
 * knife parents it to the CenterPos child, and a first run shows the guide with time frozen until
 * the first press.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Units per second toward the pointer; doubled while isSpeedUp is set.
    /// </summary>
    public float speed = 5.0f;          //移动速度
    public bool isSpeedUp;              //加速
    public bool isMove;                 //鼠标移动角色
    public GameObject guidancePanel;    //引导界面
    public Animator ani;                //动画
    public CenterPos center;            //中心点对象
    public bool IsDead;                 //是否死亡
    private Rigidbody2D rigidbody;      //刚体对象
    private Vector3 m_MouseWorldPos;    //世界坐标
    /// <summary>
    /// World point where the press began; drags shorter than 0.2 units from it do not move the
    /// character.
    /// </summary>
    private Vector3 mouseDown;          
    /// <summary>
    /// Zoom per knife: CameraUp aims at 6 + KinfeNum × 0.05, so 40 knives give an orthographic size
    /// of 8.
    /// </summary>
    private float CameraRadius = 0.05f; //摄像机半径大小，微调使用
    private Camera mainCamera;          //主摄像机
    private Vector3 MouseDistance = new Vector3();
    private float HeightNum = 1;                  //摄像机高度系数
    /// <summary>
    /// Set once the knife count reaches 20; it arms the loser animation for a later drop to 5 or
    /// fewer.
    /// </summary>
    private bool isJudgeNum;            //胜负条件
    /// <summary>
    /// Frames counted while at 5 or fewer knives, multiplied by the current frame time as an
    /// estimate of elapsed seconds.
    /// </summary>
    private int judgeCount;             //时间系数
    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    // Update is called once per frame
    void Update()
    {
        // A dead player runs IsDie, which disables this component, as Leader.Update does.
        if (IsDead)
        {
            IsDie();
            return;
        }
        //动画状态机控制
        AniJudge();

        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            //触屏使用
            PlayerMoveTouch();
        }
        else
        {
            //鼠标模式
            PlayerMoveMouse();
        }
    }

    /// <summary>
    /// 游戏初始化
    /// </summary>
    private void Init()
    {
        // "Game" is 0 until the guide has been dismissed. A timeScale of 0 freezes the game until
        // the first press sets it to 1 and saves "Game" as 1.
        if (PlayerPrefs.GetInt("Game") == 0)
        {
            guidancePanel.SetActive(true);
            Time.timeScale = 0;
        }

        mainCamera = Camera.main;
        // The first child holds the CenterPos; picked-up knives are parented to this same child.
        center = transform.GetChild(0).GetComponent<CenterPos>();
        rigidbody = this.GetComponent<Rigidbody2D>();
        center.state = KinfeState.defense;

        ani = this.GetComponent<Animator>();
        ani.SetTrigger("Defense");

        center.Name = PlayerPrefs.GetString("Name");
    }
    /// <summary>
    /// 角色死亡
    /// </summary>
    private void IsDie()
    {
        // Hides every child of the CenterPos, shows the character's second child, and turns off
        // the sprite, the collider and this component, so Update no longer runs.
        for (int i = 0; i < center.transform.childCount; i++)
        {
            center.transform.GetChild(i).gameObject.SetActive(false);
        }
        this.transform.GetChild(1).gameObject.SetActive(true);
        this.transform.GetComponent<SpriteRenderer>().enabled = false;
        this.transform.GetComponent<CircleCollider2D>().enabled = false;
        this.transform.GetComponent<PlayerControl>().enabled = false;
    }
    /// <summary>
    /// 鼠标移动角色
    /// </summary>
    private void PlayerMoveMouse()
    {
        //判断鼠标是否在UI画布上
        GameObject curObj = EventSystem.current.currentSelectedGameObject;
        // While a UI object is selected, all mouse handling, including the release, is skipped for
        // that frame.
        if(curObj)
        {
            return;
        }

        //鼠标按下时的操作
        if (Input.GetMouseButtonDown(0))
        {
            // The first press while "Game" is 0 closes the guide and unfreezes time.
            if (PlayerPrefs.GetInt("Game") == 0)
            {
                guidancePanel.SetActive(false);
                PlayerPrefs.SetInt("Game", 1);
                Time.timeScale = 1;
            }

            //协程让主摄像机根据角色匕首数量缩放
            StartCoroutine(nameof(CameraUp));
            //角色跟鼠标之间位置的偏移
            MouseDistance = this.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            mouseDown = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

            if (transform.GetChild(0).GetComponent<CenterPos>())
            {
                center.state = KinfeState.attack;
                ani.SetTrigger("Idle");

                isMove = true;
                center.isCenterRig = false;


            }
        }

        //鼠标按下不松手
        if (Input.GetMouseButton(0))
        {
            //计算鼠标按下时的位置点，和鼠标移动到的位置点，计算偏差量，如果偏差量大于设定的值角色跟随鼠标移动
            m_MouseWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            float distance = Vector3.Distance(mouseDown, m_MouseWorldPos);
            // Movements under 0.2 world units from the press point are ignored, so a tap does not
            // nudge the character.
            if (distance < 0.2f)
            {
                return;
            }

            //让角色移动到鼠标点跟角色间的差值，就不会看到玩家直接被移动到鼠标点中，看起来更顺畅
            this.transform.position = Vector3.MoveTowards(this.transform.position, m_MouseWorldPos + MouseDistance, (isSpeedUp ? speed * 2 : speed) * Time.deltaTime);
            m_MouseWorldPos.z = 1;
        }

        //当鼠标松开时角色停止移动
        if (Input.GetMouseButtonUp(0))
        {
            //当鼠标松开摄像机变小 
            StartCoroutine(nameof(CameraDown));

            if (transform.GetChild(0).GetComponent<CenterPos>())
            {
                center.state = KinfeState.defense;
                ani.SetTrigger("Defense");
                isMove = false;
            }
        }
    }
    /// <summary>
    /// UI上触屏操作
    /// </summary>
    void PlayerMoveTouch()
    {
        //判断鼠标是否在UI画布上
        GameObject curObj = EventSystem.current.currentSelectedGameObject;
        // Unlike the mouse handler, a selected UI object only blocks input while not moving, so a
        // drag already under way continues.
        if (curObj && !isMove)
        {
            return;
        }

        //鼠标按下时的操作
        if (Input.GetMouseButtonDown(0))
        {
            if (PlayerPrefs.GetInt("Game") == 0)
            {
                guidancePanel.SetActive(false);
                PlayerPrefs.SetInt("Game", 1);
                Time.timeScale = 1;
            }

            //协程让摄像机跟随角色匕首数量进行缩放
            StartCoroutine(nameof(CameraUp));
            //鼠标位置与角色位置的偏移
            MouseDistance = this.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0));
            mouseDown = Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0));

            if (transform.GetChild(0).GetComponent<CenterPos>())
            {
                center.state = KinfeState.attack;
                ani.SetTrigger("Idle");
                isMove = true;
                //按下鼠标后放开中心点刚体开启移动
                center.isCenterRig = false;
            }
        }

        //手指触屏控制
        if (Input.GetMouseButton(0))
        {
            //计算鼠标最新位置与鼠标安下时偏差量
            m_MouseWorldPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0));
            float distance = Vector3.Distance(mouseDown, m_MouseWorldPos);
            if (distance < 0.2f)
            {
                return;
            }
            //角色移动
            this.transform.position = Vector3.MoveTowards(this.transform.position, m_MouseWorldPos + MouseDistance, (isSpeedUp ? speed * 2 : speed) * Time.deltaTime);
            m_MouseWorldPos.z = 1;
        }

        //当鼠标松开时角色停止移动
        if (Input.GetMouseButtonUp(0))
        {
            //摄像机变小
            StartCoroutine(nameof(CameraDown));

            if (transform.GetChild(0).GetComponent<CenterPos>())
            {
                center.state = KinfeState.defense;
                ani.SetTrigger("Defense");
                isMove = false;
            }
        }
    }
    /// <summary>
    /// 摄像机根据角色匕首数量缩放
    /// </summary>
    IEnumerator CameraUp()
    {
        // Target size is 1 + 5 + KinfeNum × 0.05, so 20 knives give 7.
        HeightNum = 1;
        HeightNum += 5 + center.KinfeNum * CameraRadius;       
        while (true)
        {
            //当玩家数量变动过多则暂停协程让数量和高度一一对应
            StopCoroutine(nameof(CameraDown));
            // The size changes by at most 0.05 per frame, so going from 5 to 7 takes 40 frames.
            mainCamera.orthographicSize = Mathf.MoveTowards(mainCamera.orthographicSize, HeightNum, 0.05f);
            // Ends at the target or once the size reaches the cap of 10.
            if(HeightNum - mainCamera.orthographicSize <= 0)
            {
                break;
            }
            if(mainCamera.orthographicSize >= 10)
            {
                break;
            }
            // WaitForSeconds(0) resumes the loop on a later frame.
            yield return new WaitForSeconds(0);
        }
    }
    /// <summary>
    /// 鼠标松开时缩回默认摄像机大小
    /// </summary>
    IEnumerator CameraDown()
    {
        // Aims at 5 + KinfeNum × 0.05 but only ends at size 5 or less. With any knives the target
        // stays above 5, so the loop keeps holding that size until CameraUp stops it.
        float downNum = 5;
        while (true)
        {
            StopCoroutine(nameof(CameraUp));
            mainCamera.orthographicSize = Mathf.MoveTowards(mainCamera.orthographicSize, downNum + center.KinfeNum * CameraRadius, 0.05f);
            if (mainCamera.orthographicSize <= 5)
            {
                break;
            }
            yield return new WaitForSeconds(0);
        }
    }

    /// <summary>
    /// 角色碰到匕首，生成
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only loose knives in state normal are picked up; a knife with the name but another state
        // is ignored.
        if (other.transform.name.Contains("Kinfe"))
        {
            KinfeControl kinfe = other.GetComponent<KinfeControl>();
            if (kinfe != null && kinfe.state == KinfeState.normal)
            {
                kinfe.IsRig = false;
                KinfeControl.IsSettingPos = true;
                // Takes the knife out of the loose pool: it becomes a child of the CenterPos, its
                // rigidbody is frozen, it joins the player's layer and its box collider stops
                // being a trigger.
                other.transform.parent = this.transform.GetChild(0);
                if(other.transform.parent == null)
                {
                    other.transform.parent = this.transform.GetChild(0);
                    kinfe.center = other.transform.parent.GetComponent<CenterPos>();
                }
                kinfe.rigidbody.constraints = RigidbodyConstraints2D.FreezeAll;
                kinfe.center = other.transform.parent.GetComponent<CenterPos>();
                other.gameObject.layer = this.gameObject.layer;
                kinfe.box.isTrigger = false;

                kinfe.IsJoinPos = true;
                // Gives the picked-up knife the player's chosen skin.
                ReplaceKinfeTexture(other);
                
            }
        }
    }
    /// <summary>
    /// 玩家动画状态机控制
    /// </summary>
    private void AniJudge()
    {
        // While at 20 or more knives, the trigger for the current state is set every frame.
        if (center.KinfeNum >= 20)
        {
            isJudgeNum = true;
            if (center.state == KinfeState.attack)
            {
                ani.SetTrigger("Idle");
            }
            if (center.state == KinfeState.defense)
            {
                ani.SetTrigger("Defense");
            }
        }

        //匕首数量比较少开始倒计时
        if (isJudgeNum)
        {
            //当匕首小于等于5时开始计数
            if (center.KinfeNum <= 5)
            {
                //开始计数如果计时器没到0.2f就播放失败
                if (judgeCount * Time.deltaTime < 0.2f)
                {
                    // Loser plays while the estimate is under 0.2 s; at 60 fps that is the first
                    // 12 counted frames.
                    if (SoundController.Instance.IsOpen && !SoundController.Instance.loser.isPlaying)
                    {
                        SoundController.Instance.loser.Play();
                    }
                    ani.SetTrigger("Loser");
                }
                judgeCount++;
            }

            // Past 2.5 s of estimated time, about 151 counted frames at 60 fps, the check is
            // disarmed and the normal state trigger is restored.
            if (judgeCount * Time.deltaTime > 2.5f)
            {
                judgeCount = 0;
                isJudgeNum = false;
                
                //计时器到2.5f则角色播放正常动画
                if (center.state == KinfeState.attack)
                {
                    ani.SetTrigger("Idle");
                }
                if (center.state == KinfeState.defense)
                {
                    ani.SetTrigger("Defense");
                }
            }
        }
    }
    /// <summary>
    /// 拾取匕首时替换匕首的皮肤
    /// </summary>
    /// <param name="other"></param>
    void ReplaceKinfeTexture(Collider2D other)
    {
        string spriteName = center.kinfeName;
        // An empty kinfeName keeps the knife's current sprite; otherwise the sprite of that name
        // is loaded from the "Weapons" atlas.
        if(spriteName != string.Empty)
        {
            other.transform.GetComponent<SpriteRenderer>().sprite = PPTextureManage.instance.LoadAtlasSprite("Weapons", spriteName);
        }
    }
}
