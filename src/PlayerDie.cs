using UnityEngine;

/// <summary>
/// Death effect on a child of the dying character. It rises 2 units at 1.5 units per second while
/// fading, then hides its parent.
/// </summary>
public class PlayerDie : MonoBehaviour
{
    private Vector3 offset;             //偏移值

    private SpriteRenderer sprite;      //2D sprite
    private float alpha = 1;            //透明度
    // Start is called before the first frame update
    void Start()
    {
        //初始化角色位置
        this.transform.position = new Vector3(this.transform.parent.position.x, this.transform.parent.position.y, 1);
        //角色死亡上飘偏移量
        offset = new Vector3(this.transform.position.x,this.transform.position.y + 2, 1);
        sprite = this.GetComponent<SpriteRenderer>();

    }

    // Update is called once per frame
    void Update()
    {
        //角色移动
        this.transform.position = Vector3.MoveTowards(this.transform.position, offset, 1.5f * Time.deltaTime);
        
        //透明度控制
        alpha -= Time.deltaTime/1.2f;
        // Alpha falls by 1 every 1.2 s and the rise takes about 1.33 s, so the sprite is invisible
        // shortly before the parent is hidden.
        sprite.color = new Color(1,1,1,alpha);

        //上飘到目标位置时隐藏角色的父物体
        if (Vector3.Distance(this.transform.position, offset) < 0.1f)
        {
            // Only a parent tagged Player ends the round; other characters just disappear.
            if(this.transform.parent.tag == "Player")
            {
                GameManager.instance.IsGameOver = true;
            }

            this.transform.parent.gameObject.SetActive(false);
        }
    }
}
