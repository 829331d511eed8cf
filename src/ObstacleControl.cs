/*
 * Moves an obstacle back and forth between its starting position and a random obstacle node at 0.3
 * units per second, or leaves it still when its state is Normal. Hitting another obstacle or a
 * wall reverses direction by swapping the two points.
 */
using UnityEngine;

/*障碍物控制器;障碍物状态，静止障碍物跳转障碍物座标
 * 1.障碍物自身上下两个节点，障碍物移动；若为Main时由移动状态变更为静止状态
 */
public class ObstacleControl : MonoBehaviour {
    /// <summary>
    /// 1.游戏开始，获取自身障碍物状态
    /// 2.根据当前障碍物状态，进行移动
    /// </summary>
	void Start () {
        Init();
    }//状态设置

    /// <summary>
    /// 1.切换刚体
    /// </summary>
	void Update () {
        switch (state) {
            case ObstacleState.Normal:
                NormalState();
                break;
            case ObstacleState.Move:
                MoveState();
                break;
        }
	}
    /// <summary>
    /// 自身障碍物状态
    /// </summary>
    public ObstacleState state;
    /// <summary>
    /// 初始化
    /// </summary>
    private Rigidbody2D rigidbody;
    /// <summary>
    /// 移动初始坐标
    /// </summary>
    private Vector3 startPos;
    /// <summary>
    ///  移动后移动坐标
    /// </summary>
    private Vector3 targetPos;

    private float speedMove = 0.3f;

    /// <summary>
    /// 获取自身障碍类型;若为静止障碍只需要添加tag
    /// </summary>
    void Init()
    {
        rigidbody = this.GetComponent<Rigidbody2D>();
        if (state!=ObstacleState.Normal)
        {
            startPos = this.transform.position;
            // NodeControl.instance is set in Awake, so it exists here in Start, and no two
            // obstacles get the same node.
            targetPos = NodeControl.instance.RandomOneObstacleNode().position;
        }
    }

    /// <summary>
    /// 1.障碍物状态和层级状态
    /// </summary>
    /// <param name="other"></param>
    private void OnCollisionEnter2D(Collision2D other) {
		if (other.transform.tag.Contains("Obstacle") && state != ObstacleState.Normal)
		{
			MoveSwop();
		}
		if (other.transform.tag.Contains("Wall") && state != ObstacleState.Normal)
		{
			MoveSwop();
            // A wall hit freezes the body in place.
            rigidbody.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
        }
    }
	private void OnCollisionExit2D(Collision2D other)
    {
		if (other.transform.tag.Contains("Wall") && state != ObstacleState.Normal)
		{
			// Inverting FreezePositionX sets every other constraint bit, so X is freed while Y and
			// rotation stay frozen.
			rigidbody.constraints = ~RigidbodyConstraints2D.FreezePositionX;
		}
	}

    /// <summary>
    /// 常态模式,只需要添加tag
    /// </summary>
	private void NormalState()
	{
       
    }
    /// <summary>
    /// 运动模式
    /// </summary>
    private void MoveState()
    {
        //根据时间移动
        this.transform.position = Vector3.MoveTowards(this.transform.position, targetPos, speedMove * Time.deltaTime);
        // MoveTowards returns the target exactly once within one step, so this equality triggers
        // the swap.
        if (this.transform.position == targetPos)
        {
            MoveSwop();
        }
    }
    /// <summary>
    /// 移动和目标坐标交换
    /// </summary>
    private void MoveSwop() {
        Vector3 temp = startPos;
        startPos = targetPos;
        targetPos = temp;
    }

}
/// <summary>
/// Normal obstacles stand still; Move obstacles shuttle between two points.
/// </summary>
public enum ObstacleState
{
    Normal,
    Move
}
