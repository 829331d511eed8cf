/*
 * Drives one blade that either orbits a CenterPos ring or lies loose. While it has a parent and is
 * not on the Normal layer, Update places it on a circle around the ring and copies the ring's
 * state, and that state sets its rotation. In a collision, OnKinfeAddForce throws the blade along
 * a reflected direction and OnCollisionDispose detaches it. KinfeForceTime then spins it and lands
 * it as a frozen trigger on the Normal layer. A loose blade rejoins a ring when its trigger
 * touches a ringed blade or a Leader. The static IsSettingPos pauses ring placement for every
 * blade at once.
 */
using UnityEngine;

/*小刀刀
 * 1.自身刚体属性为：未碰撞时和施力时处于Dynamic层，不会互相碰撞
 * 2.进入中心点轴心-加入成功时，层级为Normal
 * 3.一开始初始化中心点，碰撞只操作2刚体层级变更、2刚体方向反弹；
 * 4.两刚体层级一致，同层碰撞之后各自碰撞反弹；
 * 5.不做处理层级与-3刚体层级一致，防止被误判掉落；同层-3碰撞后，受碰撞的刀只掉落，-3刀各自反射;两者碰撞不是同种状态，受碰撞方会反射；
 * 6.墙、小球-不做处理
*/
public class KinfeControl : MonoBehaviour {
    /*
     * 1.先初始化设置自身刚体为Dynamic状态，layer一层不变
     *（1.1）碰撞反射需写入碰撞角度方向
     *（1.2）碰撞反弹具体施力反向,根据碰撞角度反向施力
     * 2.碰撞层层级变更
     * 3.设置是否可以碰撞
     */
    #region
    public KinfeState state;

    /// <summary>
    /// Frame counter shared by KinfeForceTime and KinfeIsDead. Multiplied by the current
    /// Time.deltaTime, it estimates elapsed seconds, and each timer resets it to 0 when it ends.
    /// </summary>
    float frameCount;
    //添加Rigidbody对象
    [HideInInspector]
    public Rigidbody2D rigidbody;

    [HideInInspector]
    public BoxCollider2D box;

    //添加中心点轴心
    [HideInInspector]
    public CenterPos center;

    /// <summary>
    /// 碰撞结束力反射
    /// </summary>
    [HideInInspector]
    public bool IsRig;
    /// <summary>
    /// 加入轴心位置偏移---与中心点不同层时，进入不立刻跳转轴心点
    /// </summary>
    [HideInInspector]
    public bool IsJoinPos;
    /// <summary>
    /// 位置设置
    /// </summary>
    [HideInInspector]
    public static bool IsSettingPos = true;

    /// <summary>
    /// 是否目标死亡
    /// </summary>
    public bool IsDead;

    /// <summary>
    /// 是否正在播放动画
    /// </summary>
    private bool isAni;

    private MyScriptsSaveData data;

    /// <summary>
    /// Counts attack hits taken while this blade defends. The second hit knocks it off, and
    /// OnCollisionDispose resets the count to 0.
    /// </summary>
    public int hitCount;
    #endregion

    void Start () {
        Init();
	}
	
	void Update () {
        if (this.transform.parent == null) {
            state = KinfeState.normal;
            center = null;
		}
		else if (this.gameObject.layer != LayerMask.NameToLayer("Normal"))
		{
            //设置小刀位置
			SettingTransformPos();
            // The ring decides the state of all its blades; a blade on the Normal layer keeps its
            // own state.
            state = center.state;
			if (CenterPos.isVibrate && this.gameObject.layer==LayerMask.NameToLayer("Player")) {
				Vibrate();
            }
		}
		
        if (IsRig)
        {
            KinfeForceTime();
        }
        if (IsDead) {
            KinfeIsDead();
        }
        if (isAni) {
            Animation();
        }
        //设置状态
		switch (state)
		{
			case KinfeState.attack:
				AttackState();
				break;
			case KinfeState.defense:
				DefenseState();
                
				break;
			default:break;
		}
	}
    /// <summary>
    /// 初始化
    /// </summary>
    private void Init()
    {
        rigidbody = this.GetComponent<Rigidbody2D>();
        box = this.GetComponent<BoxCollider2D>();
        if (this.transform.parent != null) {
            center = this.transform.parent.GetComponent<CenterPos>();
        }
        data = MyScriptsSaveData.GetManagerVars();
        //设置小刀位置
        SettingTransformPos();

    }
    #region 小刀状态
    /// <summary>
    /// 进攻状态
    /// </summary>
    private void AttackState()
    {
		// Attack points the blade's local right axis at the ring centre: the blade sits at index ×
		// 360/childCount degrees and turns to that angle minus 180. With 4 blades, index 1 sits at
		// 90° and turns to -90°.
		if (this.transform.GetSiblingIndex() == 0 )
		{
			this.transform.localRotation = Quaternion.Euler(0,0,-180);
			return;
		}
		float angleValue = 360f / this.transform.parent.childCount;
		float Angle = -180f + angleValue * this.transform.GetSiblingIndex();
		this.transform.localRotation = Quaternion.Euler(0, 0, Angle);

    }
    /// <summary>
    /// 防守状态
    /// </summary>
    private void DefenseState()
    {
        // Defense turns the blade 90° back from its radial direction so it lies along the circle;
        // with 4 blades, index 2 sits at 180° and turns to 90°.
        if (this.transform.GetSiblingIndex() == 0)
        {
            this.transform.localRotation =  Quaternion.Euler(0, 0, -90);
            return;
        }
        float angleValue = 360f / this.transform.parent.childCount;

        float Angle = angleValue * this.transform.GetSiblingIndex() - 90f;
        this.transform.localRotation = Quaternion.Euler(0, 0, Angle);
    }

    #endregion
    //检测碰撞
    private void OnCollisionEnter2D(Collision2D other) {
        // Both blades receive this call. For two attackers, the first call detaches both and
        // leaves their states normal, so the other blade's call matches no branch.
        if (other.transform.tag.Contains("Kinfe")) {
            //碰撞小刀处理
            KinfeControl otherKinfe = other.transform.GetComponent<KinfeControl>();
            if (otherKinfe.state != KinfeState.normal && otherKinfe.state == KinfeState.attack && state == KinfeState.attack)//自身进攻对方进攻
            {
                OnKinfeAddForce(other);
                OnCollisionDispose();

                // The other blade reuses this blade's contact. Vector2.Reflect gives the same
                // result for a normal and its negation, so the normal's sign does not matter.
                otherKinfe.OnKinfeAddForce(other);
                otherKinfe.OnCollisionDispose();
            }
            else if (otherKinfe.state != KinfeState.normal && otherKinfe.state == KinfeState.defense && state == KinfeState.defense)//自身防守对方防守
            {
                center.isCenterRig = true;
            }
            else if (otherKinfe.state != KinfeState.normal && state == KinfeState.attack && otherKinfe.state == KinfeState.defense)//自身进攻对方防守(弹开进攻炫一下)
            {
                OnKinfeAddForce(other);
                OnCollisionDispose();
                // A defending blade survives the first attack hit and is knocked off on the
                // second.
                otherKinfe.hitCount++;
                if (otherKinfe.hitCount > 1)
                {
                    otherKinfe.OnKinfeAddForce(other);
                    otherKinfe.OnCollisionDispose();
                }
            }

        }
        //墙体碰撞处理
        if (other.transform.tag.Contains("Obstacle")) {
            //碰撞墙体处理
            if (state != KinfeState.defense)
            {
                // A non-player ringed blade hitting an obstacle sends its leader to a random node
                // before the blade is thrown off.
                if (this.gameObject.layer != LayerMask.NameToLayer("Player"))
                {
                    if (this.transform.parent != null && this.transform.parent.tag == "CenterPos")
                    {
                        center.transform.parent.GetComponent<Leader>().RandomPos();
                    }
                }
                OnKinfeAddForce(other);
                OnCollisionDispose();
            }
            else
            {
                center.isCenterRig = true;
            }
        }
        //碰撞敌人主角
        if (other.transform.tag.Contains("Leader")) {
            Leader otherLeader = other.gameObject.GetComponent<Leader>();
            // Only a ringed blade whose ring is not normal kills, and only a leader holding fewer
            // than 4 blades dies.
            if (state != KinfeState.normal && this.transform.parent != null && center.state != KinfeState.normal && otherLeader.center.KinfeNum < 4)
            {
                // This guard stops a leader that is already dead from being counted twice in
                // KillNum, the sound and the kill hint, whichever ring hits it.
                if (otherLeader.IsDead) {
                    return;
                }
                // A player-layer kill plays Defeat, starts the Animation timer and raises KillNum;
                // from the second kill on, InKillNum is called too.
                if (this.gameObject.layer == LayerMask.NameToLayer("Player"))
                {
                    SoundController.Instance.PlayMusic("Defeat");
                    isAni = true;
                    otherLeader.IsDead = true;
                  
                    center.KillNum++;
                    if (center.KillNum > 1)
                    {
                        InGame.instance.InKillNum();
                        
                    }
                }
                else
                {
                    SoundController.Instance.PlayMusic("Die");
                }
                InGame.KillHintStr = center.Name;
                InGame.KillHintStr1 = otherLeader.center.Name;
                InGame.instance.InKillHint();
                otherLeader.IsDead = true;
            }
        }
        if (other.transform.tag.Contains("Player"))
        {
            PlayerControl otherPlayer = other.gameObject.GetComponent<PlayerControl>();
            // A player dies while its ring is not normal and holds fewer than 6 blades; its
            // KinfeNum is then zeroed.
            if (state != KinfeState.normal && this.transform.parent != null && otherPlayer.center.state != KinfeState.normal && otherPlayer.center.KinfeNum < 6)
            {
                SoundController.Instance.PlayMusic("Die");
                InGame.HintStr = "You have been defeated by " + center.Name;
                otherPlayer.IsDead = true;
                otherPlayer.center.KinfeNum = 0;
                return;
            }
        }
    }
    /// <summary>
    /// 离开碰撞处理
    /// </summary>
    /// <param name="other"></param>
    private void OnCollisionExit2D(Collision2D other) {
        if (other.transform.tag.Contains("Obstacle"))
        {
            //碰撞墙体处理
            if (state != KinfeState.normal )
            {
                if (center.isCenterRig) {
                    center.isCenterRig = false;                                   
                }
            }
        }
        if (other.transform.tag.Contains("Kinfe")) {
            //自身NULL处理
            if (center != null)
            {
                center.isCenterRig = false;
            }
        }
    }
    /// <summary>
    /// 碰撞触发接触
    /// </summary>
    /// <param name="other"></param>
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Runs on a loose blade whose trigger touches a ringed blade (state not normal). The
        // ringed blade's own call sees a normal partner and does nothing.
        if (other.transform.tag.Contains("Kinfe"))
        {
            KinfeControl otherKinfe = other.GetComponent<KinfeControl>();
            if (otherKinfe != null)
            {
                if (otherKinfe.state != KinfeState.normal)
                {
                    IsRig = false;
                    IsSettingPos = true;
                    // The blade takes the other blade's parent; if that parent is null, the method
                    // returns before freezing and the blade stays loose.
                    this.transform.parent = other.transform.parent;
                    //层级切换处理
                    if (this.transform.parent == null)
                    {
                        this.transform.parent = other.transform.parent;
                        if (other.transform.parent == null)
                        {
                            return;
                        }
                        if (this.transform.parent.tag == "CenterPos")
                        {
                            center = this.transform.parent.GetComponent<CenterPos>();
                            
                        }
                    }
                    rigidbody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY| RigidbodyConstraints2D.FreezeRotation;
                    center = this.transform.parent.GetComponent<CenterPos>();
                    center.isCenterRig = false;
                    //状态切换处理
                    this.gameObject.layer = other.gameObject.layer;
                    ReplaceKinfeTexture(other);
                    box.isTrigger = false;
                    IsJoinPos = true;
                }
            }
        }
    }
    #region 碰撞处理
    /// <summary>
    /// 碰撞之后处理。轴心碰撞优先
    /// </summary>
    public void OnCollisionDispose()
    {
        //自身父类不为null,卸载时层级为Normal处理 ;不为轴心点时小刀层级为Defense切换
        if (this.transform.parent != null && this.transform.parent.tag.Contains("CenterPos"))
        {
            //震动处理
            if (center.transform.parent.tag.Contains("Player")) {
                // A vibration cycle starts only if none is already running; Vibrate clears the
                // flag.
                if (CenterPos.isVibrate==false) {
                    CenterPos.isVibrate = true;
				}
                // Each blade knocked off a player-owned ring narrows the camera by 0.05, down to
                // 5; ReplaceKinfeTexture widens it by the same step, up to 10, when a blade joins.
                if (Camera.main.orthographicSize > 5)
                {
                    Camera.main.orthographicSize -= 0.05f;
                }
			}
            if (center.transform.parent != null && this.gameObject.layer != LayerMask.NameToLayer("Player")) {
                center.transform.parent.GetComponent<Leader>().StartSearch();
            }
         }
        // Detaching starts the KinfeForceTime timer and sets the static IsSettingPos to false.
        // That stops SettingTransformPos for every blade until a timer or a join sets it true
        // again.
        rigidbody.constraints = RigidbodyConstraints2D.None;
        IsRig = true;
        state = KinfeState.normal;
        IsSettingPos = false;
        this.transform.parent = null;
        hitCount = 0;
    }
    /// <summary>
    /// 小刀反射
    /// </summary>
    /// <param name="other"></param>
    public void OnKinfeAddForce(Collision2D other) {
        // The throw direction is the blade's world left axis mirrored about the first contact
        // normal; in attack rotation that axis points away from the ring centre. The blade turns
        // so its right axis follows this direction. m_preVelocity.x / m_preVelocity.normalized.x
        // is 4 / 1, so the speed is 4 × 5 = 20 units per second.
        ContactPoint2D contact = other.contacts[0];
		Vector2 inNormal = this.transform.TransformDirection(Vector2.left);

		Vector2 v = Vector2.Reflect(inNormal, contact.normal);

		var rotation = Quaternion.FromToRotation(Vector2.right, v); 
		this.transform.rotation = rotation;

		rigidbody.velocity = v.normalized * m_preVelocity.x / m_preVelocity.normalized.x*5f;

		}

    Vector2 m_preVelocity = new Vector2(4f,0f);

    /// <summary>
    /// 已经碰撞或者离开墙体小刀受力反弹脱落时间控制
    /// </summary>
    private void KinfeForceTime()
    {
        // Spins 20° per frame. After more than 0.1 s, ring placement resumes for all blades. After
        // more than 0.5 s the blade lands as a frozen trigger on the Normal layer, ready to be
        // picked up; at 60 fps that is about 7 and 31 frames.
        this.transform.Rotate(new Vector3(0, 0, -20));
        frameCount++;
        if (frameCount * Time.deltaTime > 0.5f)
        {
            this.box.isTrigger = true;
            this.gameObject.layer = LayerMask.NameToLayer("Normal");
            rigidbody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            IsRig = false;
            frameCount = 0;

        }
		if (frameCount * Time.deltaTime > 0.1f)
		{
            IsSettingPos = true;

        }

	}

    /// <summary>
    /// 震动
    /// </summary>
	private void Vibrate()
    {
        // The device vibrates once when the counter is at zero. The counter is static and shared;
        // each player blade adds its share of a frame, so one pulse covers about 5 s.
        if (CenterPos.vibrateFrames == 0f) { Handheld.Vibrate(); }
        CenterPos.vibrateFrames += 1f / this.transform.parent.childCount;
		if (CenterPos.vibrateFrames * Time.deltaTime > 5)
		{
            CenterPos.vibrateFrames = 0f;
            CenterPos.isVibrate = false;
            
		}

	}
    #endregion
    #region 动画控制
    /// <summary>
    /// 动画
    /// </summary>
    private void Animation()
    {
        // aniFrameCount times this blade's kill animation. The sound plays once per animation,
        // guarded by isAniOver.
        aniFrameCount++;
        // Only a player-layer ringed blade animates. Snicker is triggered every frame of the first
        // 0.2 s; after 2.5 s the timer resets and the player's animator goes to Idle or Defense to
        // match the ring state.
        if (this.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            if (this.transform.parent != null && this.transform.parent.tag.Contains("CenterPos")) {
                
                if (SoundController.Instance.IsOpen && !isAniOver) {
                    SoundController.Instance.snicker.Play();
                    isAniOver = true;
                }
                if (aniFrameCount * Time.deltaTime < 0.2f)
                {
                    FindObjectOfType<PlayerControl>().ani.SetTrigger("Snicker");
                }
                if (aniFrameCount * Time.deltaTime > 2.5f)
                {
                    isAni = false;
                    isAniOver = false;
                    aniFrameCount = 0;
                    if (center.state == KinfeState.attack)
                    {
                        this.transform.parent.parent.GetComponent<PlayerControl>().ani.SetTrigger("Idle");
                    }
                    if (center.state == KinfeState.defense)
                    {
                        this.transform.parent.parent.GetComponent<PlayerControl>().ani.SetTrigger("Defense");
                    }
               

                }
            }

        }
       
    }
    /// <summary>
    /// 目标死亡，小刀消失
    /// </summary>
    private void KinfeIsDead() { 
         //地面状态
         this.transform.parent = null;
         state = KinfeState.normal;
         //旋转状态
         this.transform.Rotate(new Vector3(0, 0, -30));
         float x = 0;
         float y = 0;
        // A random scatter is drawn and set on the first frame only, so it lasts until the blade
        // settles.
        if (frameCount == 0) {
            
            // Integer Random.Range excludes its max, so each component is a whole number from -4
            // to 3.
            x = Random.Range(-4, 4);
            y = Random.Range(-4,4);
            rigidbody.velocity = new Vector2(x, y);
        }
        frameCount++;
		// After more than 0.3 s (about 19 frames at 60 fps), the blade lands as in KinfeForceTime
		// and clears IsDead, which ends this timer.
		if (frameCount * Time.deltaTime > 0.3f)
		{
            IsSettingPos = true;
            this.box.isTrigger = true;
            this.gameObject.layer = LayerMask.NameToLayer("Normal");
            rigidbody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            frameCount = 0;
            IsDead = false;
         
		}
	}
    #endregion
    /// <summary>
    /// 设置位置
    /// </summary>
    public void SettingTransformPos()
    {
		if (this.transform.parent == null) {
            return;
		}
        if (this.gameObject.layer != LayerMask.NameToLayer("Normal") && IsSettingPos)
        {
			float angle = 0;
            // The radius grows by 0.04 per blade from 1 and caps at 3.2, which is reached at 55
            // blades; 10 blades give 1.4.
            float kinfeRadius = 1 + center.KinfeNum * 0.04f;
			if (kinfeRadius>=3.2) {
				kinfeRadius = 3.2f;
			}
            // Blades are spaced evenly by sibling index. With 4 children and radius 1.4, index 1
            // sits at 90°, about (0, 1.4) from the parent's localPosition, with z 1. Degrees are
            // converted to radians using 3.14.
            int index = this.transform.GetSiblingIndex();
            angle = 360f / this.transform.parent.childCount;
			float posX = this.transform.parent.localPosition.x + kinfeRadius * Mathf.Cos(index * angle * 3.14f / 180);
			float posY = this.transform.parent.localPosition.y + kinfeRadius * Mathf.Sin(index * angle * 3.14f / 180);
            // A joining blade moves at most 0.3 units per call, unscaled by frame time, and is set
            // directly once within 0.2 of its slot.
            if (IsJoinPos)
            {
	            this.transform.localPosition = Vector3.MoveTowards(this.transform.localPosition, new Vector3(posX, posY, 1), 0.3f);
	            if ((new Vector3(posX, posY, 1) - this.transform.localPosition).magnitude < 0.2f)
	            {
		            IsJoinPos = false;
	            }
            }
            else
            {
	            this.transform.localPosition = new Vector3(posX, posY, 1);
            }
        }
        
    }
    /// <summary>
    /// Theme变更时小刀图片变更
    /// </summary>
    /// <param name="other"></param>
	private void ReplaceKinfeTexture(Collider2D other) {
        // Without a ring nothing happens. The sprite is loaded from the Weapons atlas under the
        // ring's kinfeName and loaded again if the result carries another name.
        if (center != null) {
            string spriteName=center.kinfeName;
            this.transform.GetComponent<SpriteRenderer>().sprite=PPTextureManage.instance.LoadAtlasSprite("Weapons", spriteName);
            if (this.transform.GetComponent<SpriteRenderer>().sprite.name!=spriteName) {
                this.transform.GetComponent<SpriteRenderer>().sprite = PPTextureManage.instance.LoadAtlasSprite("Weapons", spriteName);
            }
            if (center.transform.parent.tag.Contains("Player"))
            {
                if (Camera.main.orthographicSize < 10)
                {
                    Camera.main.orthographicSize += 0.05f;
                }
                //对局同步碰撞
                if (center.transform.parent != null && this.gameObject.layer != LayerMask.NameToLayer("Player"))
                {
                    center.transform.parent.GetComponent<Leader>().StartSearch();
                }
            }
        }
    }
    bool isAniOver = false;
    float aniFrameCount = 0;
}
