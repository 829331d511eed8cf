/*
 * Counts a 150-second match down on this object's Text. At fixed times it shows hints, calls
 * NodeControl.instance.RandomKinfeNode, and sends every WallContral to shrink stage 1, 2 or 3.
 * Reaching zero sets the game-over flag. isOpen alternates between events so each event runs once,
 * even though its time window spans several frames.
 */
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Timetime : MonoBehaviour
{

    private Text timeText;
    public Text hintText;

    private StringBuilder str = new StringBuilder();
    private System.TimeSpan time;
    /// <summary>
    /// Overwritten with 150 in Start, which sets the match length.
    /// </summary>
    private float targetTime = 60;
    private bool isOpen;

    void Start()
    {


        targetTime = 150;
        timeText = transform.GetComponent<Text>();

    }

    void Update()
    {
        if (GameManager.instance.IsGameOver)
        {
            return;
        }
        // The count is decremented before the checks, so it reaches 0 within the frame the match
        // ends.
        targetTime -= Time.deltaTime;
        if (!GameManager.instance.IsGameOver)
        {

            // The hint fires when about 100 s remain, and setting isOpen makes later frames in the
            // same window skip this block.
            if (targetTime > 99 && targetTime < 101 && isOpen == false)
            {

                hintText.text = "The map will be zoomed out in 10 minutes.";
                SoundController.Instance.PlayMusic("Hint");
                hintText.gameObject.SetActive(true);
                isOpen = true;
                NodeControl.instance.RandomKinfeNode(2);
                Invoke("HintActive", 2f);
            }
            // The first wall stage follows ten seconds after the hint. It needs isOpen true from
            // that hint and clears isOpen for the 60 s event.
            if (targetTime > 89.5f && targetTime < 90.5f && isOpen == true)
            {
                WallContral[] allwall = FindObjectsOfType<WallContral>();
                NodeControl.instance.RandomKinfeNode(1);
                for (int i = 0; i < allwall.Length; i++)
                {
                    allwall[i].MoveWalls(1, true);
                }
                isOpen = false;
            }


            // About 60 s remain: every wall moves to stage 2, and isOpen is set for the 30 s
            // event.
            if (targetTime > 59.5 && targetTime < 60.5 && isOpen == false)
            {
                WallContral[] allwall = FindObjectsOfType<WallContral>();
                NodeControl.instance.RandomKinfeNode(2);

                for (int i = 0; i < allwall.Length; i++)
                {
                    allwall[i].MoveWalls(2, true);
                }
                isOpen = true;
            }
            // About 30 s remain: every wall moves to stage 3, and isOpen is cleared.
            if (targetTime > 29.5f && targetTime < 30.5f && isOpen == true)
            {
                WallContral[] allwall = FindObjectsOfType<WallContral>();
                NodeControl.instance.RandomKinfeNode(1);
                for (int i = 0; i < allwall.Length; i++)
                {
                    allwall[i].MoveWalls(3, true);
                    isOpen = false;
                }
            }

            if (targetTime > 9.5f && targetTime < 10.5f && isOpen == false)
            {
                hintText.text = "Ten seconds till the game is over.";
                hintText.gameObject.SetActive(true);
                Invoke("HintActive", 2f);
            }
            if (targetTime <= 0)
            {
                // Once IsGameOver is set, the early return at the top of Update freezes the timer.
                InGame.HintStr = "Time out！";
                GameManager.instance.IsGameOver = true;
            }
            else
            {
                // Builds "0m:ss". The three windows add the leading zero for seconds below 10, for
                // example 125.3 s gives 2 min 5 s, shown as "02:05". Seconds are truncated, not
                // rounded.
                time = System.TimeSpan.FromSeconds(targetTime);
                str.Append("0");
                str.Append(time.Minutes);
                str.Append(":");
                if (targetTime < 130 && targetTime > 120)
                {
                    str.Append("0");
                }
                if (targetTime < 70 && targetTime > 60)
                {
                    str.Append("0");
                }
                if (targetTime < 10)
                {
                    str.Append("0");
                }
                str.Append(time.Seconds);
                timeText.text = str.ToString();
                str.Length = 0;

            }

        }
    }
    /// <summary>
    /// Hides the hint; it is scheduled 2 s after a hint is shown.
    /// </summary>
    private void HintActive()
    {
        hintText.gameObject.SetActive(false);
    }
}
