/*
 * Runs one AI leader that carries a ring of blades (its first child's CenterPos) and alternates
 * between scanning and moving. While scanning, DetectionGame casts a circle over every layer but
 * its own and, guided by levelNum and blade counts, picks a target, a random node or a short
 * defence. While moving, SearchTranPos walks to searchPos and then scans again. StartSearch,
 * EndSearch and DefenseOpen switch phases, and blades also call StartSearch and RandomPos. Loose
 * blades touching the leader's trigger join its ring, and once IsDead is set, IsDie scatters the
 * blades and shuts the leader down.
 */
using UnityEngine;
/*领头人
 在场景中生成是根据NodesControl脚本产生nodes集合中的点，每个领导人自身会产生一个节点;对领导人能量和脸ICON进行初始化
 * 1.产生与层级碰撞的测试射线
 * 2.若能量小于玩家，会产生移动的射线;缺刀子时会回防
 * 4.至于小刀碰撞部分会在游戏管理器中进行处理
 * 5.产生计分
 * */

public class Leader : MonoBehaviour {
    /// <summary>
    /// 1.层级匹配
    /// 2.实例化侦测射线对象长度
    /// 3.开始探测Ray
    /// </summary>
    void Start () {
        Init();
	}
	
	/// <summary>
	/// 当死亡状态时为IsDie状态
	/// </summary>
    void Update () {
        if (!IsDead)
        {
            if (startSearch)
            {
                DetectionGame();
            }
            else
            {
                SearchTranPos();
            }
        }
        else {
            IsDie();
        }
        
    }

    /// <summary>
    /// Selects the rules DetectionGame applies to blades already in a ring; 0, 1 and 2 are handled,
    /// and any other value skips such blades.
    /// </summary>
    public int levelNum;

    /// <summary>
    /// Units per second in SearchTranPos; StartSearch sets it to 5 and DefenseOpen to 0.
    /// </summary>
    public float speed = 6;

    /// <summary>
    /// Used both as the circle radius and as the cast distance in DetectionGame.
    /// </summary>
    private float radius = 5;

    /// <summary>
    /// 是否探索，做碰撞处理
    /// </summary>
    private bool startSearch;
    /// <summary>
    /// 是否探索目的地
    /// </summary>
    private bool endSearch;
    /// <summary>
    /// 死亡状态
    /// </summary>
    public bool IsDead;
    /// <summary>
    /// 探测目标
    /// </summary>
    public Vector3 searchPos;

    /// <summary>
    /// Every layer except this leader's own, so the scan skips anything on that layer, such as
    /// blades that joined this ring.
    /// </summary>
    private LayerMask layer;

    public CenterPos center;

    private PlayerControl player;

    private KinfeControl kinfe;


    /// <summary>
    /// 碰撞标识符
    /// </summary>
    void Init()
    {
        layer = 1 << this.gameObject.layer;
        layer = ~layer;
        startSearch = true;
        center = this.transform.GetChild(0).GetComponent<CenterPos>();
        player = FindObjectOfType<PlayerControl>();
    }
    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.transform.tag.Contains("Kinfe"))
        {
            KinfeControl otherKinfe = other.GetComponent<KinfeControl>();
            // Only a loose blade (state normal) is taken. It moves under the ring, freezes, takes
            // the leader's layer so its own Update places it, and glides in through IsJoinPos.
            if (otherKinfe != null && otherKinfe.state == KinfeState.normal)
            {
                //刚体处理
                otherKinfe.IsRig = false;
                // Resets the static flag a detaching blade cleared, so ring placement resumes for
                // every blade.
                KinfeControl.IsSettingPos = true;
                other.transform.parent = this.transform.GetChild(0);
                if (other.transform.parent == null)
                {
					other.transform.parent = this.transform.GetChild(0);
                    otherKinfe.center = other.transform.parent.GetComponent<CenterPos>();
                }
				otherKinfe.rigidbody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY| RigidbodyConstraints2D.FreezeRotation;
				otherKinfe.center = other.transform.parent.GetComponent<CenterPos>();

				//状态切换处理
				other.gameObject.layer = this.gameObject.layer;
                otherKinfe.box.isTrigger = false;
                otherKinfe.IsJoinPos = true;
                ReplaceKinfeTexture(other);
            }
            
		}
    }
	private void OnCollisionEnter2D(Collision2D other)
	{
        // Bumping into an obstacle or a wall sends the leader to a random node; RandomPos already
        // ends the scan.
        if (other.transform.tag.Contains("Obstacle"))
        {
            RandomPos();
            EndSearch();         
        }
        if (other.transform.tag.Contains("Wall"))
        {
            RandomPos();
            EndSearch();
        }
    }

    #region 修复领导人小刀材质错误；怀疑是因为碰撞时图片显示问题
    /// <summary>
    /// 替换主题时，领队的刀自动匹配
    /// 修复领导人小刀材质错误；怀疑是因为碰撞时图片显示问题
    /// </summary>
    /// <param name="other"></param>
	private void ReplaceKinfeTexture(Collider2D other)
	{
        string kName = center.kinfeName;
        if (kName != string.Empty) {
            other.transform.GetComponent<SpriteRenderer>().sprite = PPTextureManage.instance.LoadAtlasSprite("Weapons", kName);
        }
        
	}
	#endregion
    /// <summary>
    /// 死亡处理
    /// </summary>
    private void IsDie() {
        this.transform.GetChild(1).gameObject.SetActive(true);
        if (IsDead)
        {
            // Each blade is only flagged here and detaches in its own Update, so the child count
            // stays fixed during the loop.
            for (int i = 0; i < center.transform.childCount; i++)
            {
                //中心点存储的小刀
                kinfe = center.transform.GetChild(i).GetComponent<KinfeControl>();
                //中心点下的小刀死亡
                kinfe.IsDead = true;
            }
            //玩家死亡小刀数量归0
            center.KinfeNum = 0;
        }
        //死亡碰撞关闭
        this.transform.GetComponent<SpriteRenderer>().enabled = false;
        this.transform.GetComponent<CircleCollider2D>().enabled = false;
        // Disabling this component stops Update, so IsDie runs once.
        this.transform.GetComponent<Leader>().enabled = false;
        Destroy(this.GetComponent<Rigidbody2D>());
        
    }

    /// <summary>
    /// 探测
    /// </summary>
    private void DetectionGame()
    {
        RaycastHit2D[] results = Physics2D.CircleCastAll(this.transform.position, radius, Vector2.one, radius, layer);
        if (results.Length > 0)
        {
            // Hits are handled in cast order, and the first deciding hit ends the loop. An
            // obstacle picks a random node, a player holding fewer blades than this leader becomes
            // the target, and a loose blade (matched by object name) becomes the target.
            for (int i = 0; i < results.Length; i++)
            {
                GameObject obj = results[i].collider.gameObject;
                if (results[i].collider.tag.Contains("Obstacle"))
                {
                    RandomPos();
                    break;
                }
                if (results[i].collider.tag.Contains("Player"))
                {
                    if (results[i].transform.GetComponent<PlayerControl>().center.KinfeNum < center.KinfeNum)
                    {
                        searchPos = results[i].transform.position;
                        EndSearch();
                        break;
                    }
                }
                if (results[i].collider.name.Contains("Kinfe"))
                {
                    kinfe = obj.transform.GetComponent<KinfeControl>();
                    //碰撞侦测-小刀存在
                    if (kinfe.state != KinfeState.normal)
                    {


                        // Level 0 reacts to a ringed blade only when it holds more than 2 blades,
                        // by wandering to a random node; otherwise the scan moves on.
                        if (levelNum == 0)
                        {
                            //在Level1，玩家战力超过敌人2把刀强，敌人去拿刀
                            if (center.KinfeNum > 2)
                            {
                                RandomPos();
                                //不打断-小刀数量大。长时间m游戏
                                break;
                            }
                        }
                        //****************************************//
                        else if (levelNum == 1)
                        {
                            //防守状态-拿刀
                            if (center.KinfeNum > kinfe.center.KinfeNum)
                            {
                                // Level 1 always stops at the first ringed blade. A larger ring
                                // chases it. A smaller ring defends when that blade defends, or
                                // when it holds more than 2 blades while the blade attacks. Equal
                                // counts pick a random node.
                                searchPos = kinfe.transform.position;
                                EndSearch();
                                break;
                            }
                            //小刀数量发生碰撞，且自身刀数量少-找到的刀为敌人进攻状态
                            if (center.KinfeNum != kinfe.center.KinfeNum)
                            {

                                //对方防守状态
                                if (kinfe.state == KinfeState.defense)
                                {
                                    //小刀数量大于敌人-有刀向敌人攻击
                                    if (center.KinfeNum > kinfe.center.KinfeNum)
                                    {
                                        searchPos = kinfe.transform.position;
                                        EndSearch();
                                        break;
                                    }
                                    //Aim & Defense;敌人数量少-那么自己防守/跳3刀绕防守
                                    else
                                    {
                                        DefenseOpen();
                                        EndSearch();
                                        break;
                                    }

                                }
                                //对方进攻状态
                                else if (center.KinfeNum > 2)
                                {
                                    DefenseOpen();
                                    EndSearch();
                                    break;
                                }
                            }
                            else
                            {
                                RandomPos();
                            }
                            //停止检测碰撞，探测具体方向/碰撞物体方向

                            break;
                        }
                        //****************************************//
                        else if (levelNum == 2)
                        {
                            //防守状态-拿刀
                            if (center.KinfeNum > kinfe.center.KinfeNum)
                            {
                                //玩家的刀-永远是获取目标的方向
                                if (kinfe.gameObject.layer == LayerMask.NameToLayer("Player"))
                                {
                                    // At level 2 a larger ring chases only player-layer blades and
                                    // otherwise wanders to a random node.
                                    searchPos = kinfe.transform.position;
                                    EndSearch();
                                    break;
                                }
                                else
                                {
                                    RandomPos();
                                    EndSearch();
                                    break;
                                }
                            }
                            //小刀数量发生碰撞，且自身刀数量少-找到的刀为敌人进攻状态
                            if (center.KinfeNum < kinfe.center.KinfeNum)
                            {
                                //对方防守状态
                                if (center.KinfeNum > 2)
                                {
                                    //1.自身刀的数量大于3;2.碰撞对方有刀数量状态大于自己
                                    if (kinfe.state == KinfeState.defense)
                                    {
                                        // ainCount counts scans that meet a defending, larger ring
                                        // while this leader holds more than 2 blades. Counts 1 to
                                        // 4 defend. Counts 5 and 6 aim 5 units from the blade
                                        // toward this leader's side, at the same y. Count 7 resets
                                        // to 0 and leaves the choice to the random-node step after
                                        // the loop.
                                        ainCount++;
                                        if (ainCount > 4.5 && ainCount <= 6.5)
                                        {
                                            Debug.DrawLine(this.transform.position, results[i].transform.position);
                                            if (obj != null)
                                            {
                                                if (obj.transform.position.x > this.transform.position.x)
                                                {
                                                    searchPos = new Vector3(obj.transform.position.x - 5f, obj.transform.position.y, 1);
                                                }
                                                else
                                                {
                                                    searchPos = new Vector3(obj.transform.position.x + 5f, obj.transform.position.y, 1);
                                                }
                                                EndSearch();
                                                break;
                                            }

                                        }
                                        if (ainCount > 6.5)
                                        {
                                            ainCount = 0;
                                            break;
                                        }


                                        DefenseOpen();
                                        EndSearch();
                                    }
                                    //对方进攻状态
                                    else
                                    {
                                        DefenseOpen();
                                        EndSearch();
                                    }
                                    break;
                                }
                                // A smaller ring with at most 2 blades defends. Equal counts at
                                // level 2 fall through and the scan moves to the next hit.
                                DefenseOpen();
                                EndSearch();
                                break;
                            }
                        }
          
                        //****************************************//

                    }
                    else {
                        searchPos = obj.transform.position;
                        EndSearch();
                        Debug.DrawLine(this.transform.position, results[i].transform.position);
                        break;
                    }
                }

            }
        }
        // Vector3.zero means no target, as StartSearch sets it, so a scan that chose nothing takes
        // a random node. This also happens after DefenseOpen, and the leader stays put at speed 0
        // until the invoked StartSearch. A target exactly at the world origin counts as none.
        if (searchPos == Vector3.zero)
        {
            RandomPos();
        }
    }

    /// <summary>
    /// 检测与探测目的位置侦测--寻路
    /// </summary>
    private void SearchTranPos()
    {
        
        if (searchPos != Vector3.zero)
        {
            this.transform.position = Vector3.MoveTowards(this.transform.position, searchPos, speed * Time.deltaTime);

            // At level 0, arriving within 1 unit starts a defence that ends 0.2 s later; other
            // levels scan again within 0.5 units.
            if (levelNum == 0) {
                // Speed 0 means it already stands in defence, waiting for its StartSearch.
                if (Vector3.Distance(searchPos, this.transform.position) < 1 && speed != 0)
                {
                    EndSearch();
                    DefenseOpen();
                }
            }
            else if ((Vector3.Distance(searchPos, this.transform.position) < 0.5f))
            {
                StartSearch();
            }
        }
        else {
            StartSearch();
        }
        
    }

    public void StartSearch()
    {
        // Clears the target and puts the ring back in attack. KinfeControl calls this when a
        // non-player blade is knocked off or joins, and DefenseOpen invokes it.
        searchPos = Vector3.zero;
        startSearch = true;
        speed = 5;
        center.state = KinfeState.attack;
    }
    /// <summary>
    /// 中止探索
    /// </summary>
    private void EndSearch()
    {
        startSearch = false;
     
    }
    /// <summary>
    /// 防守状态开启
    /// </summary>
    private void DefenseOpen()
    {
        // The defence lasts 0.2 s, until the invoked StartSearch restores speed 5 and attack. Each
        // call queues its own Invoke.
        center.state = KinfeState.defense;
        speed = 0;
        Invoke("StartSearch", 0.2f);
    }
    /// <summary>
    /// 随机产生一个侦测位置-这个随机位置应场景中随机生成小刀移动范围
    /// </summary>
    public void RandomPos()
    {
        // Picks a random child of NodeControl; SearchTranPos then walks there.
        searchPos = NodeControl.instance.RandomOneKinfeNode().position;
        EndSearch();
    }
    /// <summary>
    /// Counter for the level 2 flanking choice in DetectionGame; the next two fields are used only
    /// by AniJudge.
    /// </summary>
    float ainCount;
    int frameCount = 0;
    bool isJudgeNum = false;

    /// <summary>
    /// 动画播放
    /// </summary>
    private void AniJudge()
    {
        // This runs only where AniJudge is called. The flag arms at 20 or more blades and clears
        // after about 2 s spent at 5 or fewer.
        if (center.KinfeNum >= 20) {
            isJudgeNum = true;
        }
        if (isJudgeNum)
        {
            if (center.KinfeNum <= 5)
            {
                frameCount++;
            }

            if (frameCount * Time.deltaTime > 2)
            {
                frameCount = 0;
                isJudgeNum = false;
            }
        }
    }
}
