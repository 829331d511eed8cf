/*
 * Drives a boost meter from 0 to 100. While the button is held and the player is moving, each tick
 * drains 2 points and player.isSpeedUp stays set. Otherwise isSpeedUp is cleared and each tick
 * restores recoverNum points. Each tick updates the slider (0..1) and the percentage text. The
 * button's down, up and exit events only toggle IsOpenDown, which Update reads.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class SpeedUpBtn : MonoBehaviour
{
    public Slider speedSlider;

    public Text speedText;
    /// <summary>
    /// Meter value; Update clamps it to 0..100 at the end of every frame.
    /// </summary>
    public float speedNum = 100;
    private PlayerControl player;
    /// <summary>
    /// Frame counter; a tick fires once these frames of the current delta exceed 0.1 s, about every 0.1
    /// s at a steady frame rate.
    /// </summary>
    private int frameCount;
    private bool IsSpeedUp;
    /// <summary>
    /// Points restored per tick; set to 0.4 in Start.
    /// </summary>
    private float recoverNum;

    /// <summary>
    /// 判断当前按钮是否可以点击
    /// </summary>
    public bool IsOpenDown;

    /// <summary>
    /// Reused for each label, and cleared by setting Length to 0 after use.
    /// </summary>
    private StringBuilder sb = new StringBuilder();// 格式字符串


    void Start()
    {
        player = FindObjectOfType<PlayerControl>();
        recoverNum = 0.4f;
    }
    void Update()
    {
        //喷气状态下的处理
        if (IsOpenDown)
        {
            //如果当前状态玩家不再移动 关闭喷气
            if (!player.isMove)
            {
                // Once the player stops moving, the boost ends as if the button had been released.
                IsOpenDown = false;
                return;
            }

            if (speedNum > 0)
            {
                IsSpeedUp = true;
                if (IsSpeedUp)
                {
                    frameCount++;
                    player.isSpeedUp = true;
                    if (frameCount * Time.deltaTime > 0.1f)
                    {
                        // A full meter lasts 50 ticks, about 5 s at a steady frame rate.
                        speedNum -= 2;
                        if (speedNum <= 0)
                        {
                            speedNum = 0;
                        }
                        speedSlider.value = speedNum / 100;
                        // The cast truncates, so 37.6 shows as "37%".
                        sb.Append((int)speedNum);
                        sb.Append("%");
                        speedText.text = sb.ToString();
                        sb.Length = 0;
                        frameCount = 0;
                    }
                }
            }
            else
            {
                //喷气结束赋值回归原状态
                player.isSpeedUp = false;

                // At 0 the boost stops even while the button is still held.
                IsSpeedUp = false;
                frameCount = 0;
            }
        }
        //不按按钮的处理
        else
        {
            player.isSpeedUp = false;
            //回复逻辑
            if (speedNum <= 100)
            {
                frameCount++;
                if (frameCount * Time.deltaTime > 0.1f)
                {
                    // Refilling from 0 to 100 takes 250 ticks, about 25 s at a steady frame rate.
                    speedNum += recoverNum;
                    if (speedNum >= 100)
                    {
                        speedNum = 100;
                    }

                    speedSlider.value = speedNum / 100;
                    sb.Append((int)speedNum);
                    sb.Append("%");
                    speedText.text = sb.ToString();
                    sb.Length = 0;
                    frameCount = 0;
                }

            }

        }
        if (speedNum >= 100)
        {
            speedNum = 100;
        }
        if (speedNum <= 0)
        {
            speedNum = 0;
        }
    }

    public void OnBtnDownClick()
    {
        IsOpenDown = true;

    }
    public void OnBtnUpClick()
    {
        IsOpenDown = false;
    }
    /// <summary>
    /// Moving the pointer off the button ends the boost, just like releasing it.
    /// </summary>
    public void OnBtnExitClick()
    {
        IsOpenDown = false;


    }
}
