/*
 * Runs a seven-day sign-in panel whose day buttons are the children of child 1. PlayerPrefs
 * "Index" holds the zero-based last claimed day and "Time" holds the claim timestamp. In Start, if
 * nothing was ever claimed, only the first day stays clickable. Otherwise claimed days are greyed
 * out, and the next day is enabled only once at least one day has passed since the last claim. A
 * click records the day and the current time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

public class SignInPanel : MonoBehaviour
{
    bool isUnlocked;
    void Start()
    {


        // An empty "Time" means no day has been claimed yet.
        if (PlayerPrefs.GetString("Time") == string.Empty)
        {
            // Starts at 1, so day one (child 0) stays clickable.
            for (int i = 1; i < transform.GetChild(1).childCount; i++)
            {
                transform.GetChild(1).GetChild(i).GetComponent<Button>().enabled = false;
            }

        }
        else
        {
            int index = PlayerPrefs.GetInt("Index");
            Debug.Log(index);
            // Greys out days 0..index inclusive. For example, index 2 disables the first three
            // days.
            for (int i = 0; i <= index; i++)
            {
                transform.GetChild(1).GetChild(i).GetComponent<Button>().interactable = false;

            }
            for (int i = index + 1; i < transform.GetChild(1).childCount; i++)
            {
                // isUnlocked lets only the first unclaimed day unlock, and only after 24 hours have
                // passed since the last claim.
                if (JudgeTime() && isUnlocked == false)
                {
                    transform.GetChild(1).GetChild(i).GetComponent<Button>().enabled = true;
                    isUnlocked = true;
                }
                else
                {
                    transform.GetChild(1).GetChild(i).GetComponent<Button>().enabled = false;
                }


            }
        }
    }
    /// <summary>
    /// i is the 1-based day number passed by each button. Days 2–7 are not checked here and rely on
    /// Start's enabled state. Values outside 1–7 do nothing.
    /// </summary>
    public void OnSignInClick(int i)
    {
        switch (i)
        {
            case 1:
                // Day one can be claimed only when no claim has ever been stored.
                if (PlayerPrefs.GetString("Time") != string.Empty)
                {
                    return;
                }
                else
                {
                    SignInControl(i);

                }
                break;
            case 2:

                SignInControl(i);
                break;
            case 3:

                SignInControl(i);
                break;
            case 4:

                SignInControl(i);
                break;
            case 5:

                SignInControl(i);
                break;
            case 6:
                SignInControl(i);

                break;
            case 7:
                SignInControl(i);
                break;
            default:
                break;
        }
    }
    private void SignInControl(int i)
    {
        // Children are zero-based, so day i is child i - 1.
        transform.GetChild(1).GetChild(i - 1).GetComponent<Button>().interactable = false;
        PlayerPrefs.SetInt("Index", i - 1);
        // Written in the current culture's default format, which Convert.ToDateTime in JudgeTime
        // reads back with the same culture.
        string times = System.DateTime.Now.ToString();
        PlayerPrefs.SetString("Time", times);
        Debug.Log(PlayerPrefs.GetString("Time"));
    }
    public void ExitSignInClick()
    {
        this.gameObject.SetActive(false);
    }
    /// <summary>
    /// 判断时间是否过去24小时
    /// </summary>
    /// <returns></returns>
    private bool JudgeTime()
    {
        // Called only when "Time" is non-empty.
        string timeStr = PlayerPrefs.GetString("Time");

        DateTime olderTime = Convert.ToDateTime(timeStr);

        DateTime newTime = DateTime.Now;

        TimeSpan ticks1 = new TimeSpan(olderTime.Ticks);

        TimeSpan ticks2 = new TimeSpan(newTime.Ticks);

        // Duration makes the gap positive whichever time is later.
        TimeSpan timeSpan = ticks1.Subtract(ticks2).Duration();

        // Days is at least 1 only for a gap of 24 hours or more. For example, a claim at 10:00
        // checked at 09:59 the next day gives 23:59, so the result is false.
        if (timeSpan.Days >= 1)
        {
            return true;
        }
        return false;


    }






}
