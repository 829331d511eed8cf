/*
 * Walls move when MoveWalls sets a stage and the moving flag. Each frame Update then steps the
 * wall toward that stage's target at a stage-specific speed until it is close enough. Meanwhile a
 * repeating invoke flips IsChange every 0.4 s, and arrival cancels that invoke.
 */
using UnityEngine;


/// <summary>
/// Moves one arena wall to one of three preset inward positions, chosen by stage.
/// </summary>
public class WallContral : MonoBehaviour
{
    /// <summary>
    /// 根据时间缩小地图
    /// </summary>
    public Vector3 oneShrinkPos;
    /// <summary>
    /// Target positions for stages 2 and 3, set on the component.
    /// </summary>
    public Vector3 twoShrinkPos;
    public Vector3 threeShrinkPos;
    /// <summary>
    /// True while the wall is travelling; cleared on arrival.
    /// </summary>
    public bool IsMove;
    /// <summary>
    /// Chooses the target. A value other than 1–3 matches no case, so the wall never moves and
    /// IsMove stays true.
    /// </summary>
    public int stage;

    /// <summary>
    /// Toggled by InvokChange while the wall moves; only stage 1 resets it on arrival.
    /// </summary>
    bool IsChange;


    void Update()
    {
        if (IsMove)
        {
            ShrinkMap();

        }

    }
    private void ShrinkMap()
    {
        switch (stage)
        {

            case 1:
                // At 0.5 units per second, a wall 2 units from its target takes about 4 s to
                // arrive.
                transform.position = Vector3.MoveTowards(transform.position, oneShrinkPos, 0.5f * Time.deltaTime);
                // Stage 1 counts as arrived within 0.1 units; stages 2 and 3 use 0.2 units.
                if (Vector3.Distance(oneShrinkPos, transform.position) < 0.1f)
                {
                    // CancelInvoke by name stops every pending InvokChange repeat, including ones
                    // from earlier MoveWalls calls.
                    CancelInvoke("InvokChange");
                    IsMove = false;
                    IsChange = false;

                }
                break;

            case 2:
                transform.position = Vector3.MoveTowards(transform.position, twoShrinkPos, 0.55f * Time.deltaTime);
                if (Vector3.Distance(twoShrinkPos, transform.position) < 0.2f)
                {
                    CancelInvoke("InvokChange");

                    IsMove = false;

                }
                break;

            case 3:
                transform.position = Vector3.MoveTowards(transform.position, threeShrinkPos, 0.6f * Time.deltaTime);
                if (Vector3.Distance(threeShrinkPos, transform.position) < 0.2f)
                {
                    CancelInvoke("InvokChange");

                    IsMove = false;

                }
                break;
        }
    }

    /// <summary>
    /// Each call starts another InvokeRepeating, first after 0.1 s and then every 0.4 s, until
    /// arrival cancels it.
    /// </summary>
    public void MoveWalls(int stage, bool isMove)
    {
        this.stage = stage;
        IsMove = isMove;
        this.InvokeRepeating("InvokChange", 0.1f, 0.4f);


    }

    /// <summary>
    /// Flips IsChange only while the wall is moving.
    /// </summary>
    private void InvokChange()
    {
        if (IsMove)
        {
            if (IsChange == false)
            {
                IsChange = true;
            }
            else
            {
                IsChange = false;
            }
        }
    }
}
