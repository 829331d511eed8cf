/*
 * Runs the main menu: it picks a player skin, stores the player name and music setting, and hands
 * control to the game. On Awake, the level, skin and music keys are reset to defaults unless
 * "Game" is saved as 1, the shared save data is loaded, and one SoundController is guaranteed to
 * exist. Init in Start finds the player, restores the saved skin index, name and music state, and
 * builds the player's knife ring for that skin. The left and right buttons step the skin index
 * with wrap-around, then rebuild the knives and play a camera zoom pulse. Play saves the choices,
 * turns the game on and hides this menu.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainManager : MonoBehaviour
{
    /// <summary>
    /// Inactive while the menu is shown; OnPlayClick activates it.
    /// </summary>
    public GameObject gameManager;
    public GameObject InGamePanel;
    /// <summary>
    /// Found by object name "Player" in Init, and stays null when no such object exists; the skin
    /// methods and PlayerMove all dereference it.
    /// </summary>
    private PlayerControl player;
    private Camera mainCamera;
    /// <summary>
    /// Index of the selected entry in data.sprites, kept in 0..Length-1 by the wrap logic in
    /// OnLeftClick and OnRightClick. It is written back to "Sprites" only on play, so skins browsed
    /// without pressing play are not saved.
    /// </summary>
    private int spritesNum;
    private MyScriptsSaveData data;
    public GameObject Sounds;

    public InputField nameText;
    public Button closeBtn;
    public Button openBtn;
    void Awake()
    {
        // "Game" reads as 0 when the key was never set, so a first launch always resets the level,
        // skin and music keys.
        if (PlayerPrefs.GetInt("Game") != 1)
        {
            PlayerPrefs.SetInt("Level", 0);
            PlayerPrefs.SetInt("Sprites", 0);
            PlayerPrefs.SetInt("Music", 1);
        }
        data = MyScriptsSaveData.GetManagerVars();
        // Instantiates the sound prefab only when no SoundController exists yet, so returning to
        // this scene does not stack a second one.
        if (FindObjectOfType<SoundController>() == null)
        {
            Instantiate(Sounds);
        }

    }
    void Start()
    {
        Init();
    }



    void Update()
    {
        PlayerMove();
    }
    private void Init()
    {

        if (GameObject.Find("Player") != null) { player = GameObject.Find("Player").transform.GetComponent<PlayerControl>(); }
        mainCamera = Camera.main;
        spritesNum = PlayerPrefs.GetInt("Sprites");
        // GetString returns an empty string for a missing key, so with no saved name the input
        // field keeps whatever it shows in the scene.
        if (PlayerPrefs.GetString("Name") != string.Empty)
        {
            nameText.text = PlayerPrefs.GetString("Name");
        }
        // MusicInit sets IsOpen on the SoundController before "Bg" is requested on the next line.
        MusicInit();
        SoundController.Instance.PlayMusic("Bg");
        InitStartGameSprite();
    }

    public void OnPlayClick()
    {
        gameManager.SetActive(true);
        GameManager.instance.IsPlay = true;
        // The browsed index is persisted here and nowhere else.
        PlayerPrefs.SetInt("Sprites", spritesNum);
        data.sprites[0].IsLock = true;
        InGamePanel.SetActive(true);
        SoundController.Instance.PlayMusic("Btn");
        // The name is stored before this menu deactivates itself, since the input field is read
        // directly.
        NameText();
        // Deactivating this object also stops its Update, so PlayerMove no longer forwards mouse
        // input from here.
        this.gameObject.SetActive(false);
    }


    public void OnSettingClick()
    {
        SoundController.Instance.PlayMusic("Btn");

    }
    /// <summary>
    /// Turns music off: it marks the controller closed, stops "Bg", shows closeBtn and saves 0
    /// under "Music". openBtn is left unchanged.
    /// </summary>
    public void OnPlayMusicClick()
    {
        SoundController.Instance.IsOpen = false;
        SoundController.Instance.CloseMusic("Bg");
        closeBtn.gameObject.SetActive(true);
        PlayerPrefs.SetInt("Music", 0);

    }
    /// <summary>
    /// Turns music back on and saves 1 under "Music"; this matches the button state MusicInit
    /// restores for that value.
    /// </summary>
    public void OnCloseMusicClick()
    {
        SoundController.Instance.IsOpen = true;
        SoundController.Instance.PlayMusic("Bg");
        closeBtn.gameObject.SetActive(false);
        openBtn.gameObject.SetActive(true);
        PlayerPrefs.SetInt("Music", 1);

    }
    public void OnLeftClick()
    {
        RandomGameBg.instance.RandomBg();
        SoundController.Instance.PlayMusic("Swicher");
        StartCoroutine("CameraMove");
        // Wraps below zero to the last skin, for example 0 with four skins gives -1, which becomes
        // 3.
        spritesNum--;
        if (spritesNum < 0)
        {

            spritesNum = data.sprites.Length - 1;
        }
        ChangePlayerSprite();

    }
    public void OnRightClick()
    {
        RandomGameBg.instance.RandomBg();
        SoundController.Instance.PlayMusic("Swicher");
        StartCoroutine("CameraMove");
        spritesNum++;
        // Wraps past the last skin to 0, for example 3 with four skins gives 4, which becomes 0.
        if (spritesNum > data.sprites.Length - 1)
        {
            spritesNum = 0;
        }
        ChangePlayerSprite();
    }
    /// <summary>
    /// Widens the orthographic camera to 7.5 in steps of 0.5 per frame, then narrows it until the
    /// size reaches 5 and snaps it there. Starting from 5, that takes five frames up (5.5 … 7.5)
    /// and five frames down (7.0 … 5.0).
    /// </summary>
    IEnumerator CameraMove()
    {

        bool IsUp = true;
        float HeightNum = 7.5f;
        float DownNum = 2.5f;
        while (true)
        {
            if (IsUp)
            {

                mainCamera.orthographicSize = Mathf.MoveTowards(mainCamera.orthographicSize, HeightNum, 0.5f);
                // MoveTowards never overshoots its target, so this check is met exactly when the
                // size reaches 7.5.
                if (mainCamera.orthographicSize >= HeightNum)
                {
                    mainCamera.orthographicSize = HeightNum;
                    IsUp = false;


                }
            }
            else
            {
                mainCamera.orthographicSize = Mathf.MoveTowards(mainCamera.orthographicSize, DownNum, 0.5f);
                if (mainCamera.orthographicSize <= 5)
                {
                    mainCamera.orthographicSize = 5;
                    break;
                }
            }
            // A zero-second wait still resumes on a later frame, which gives one 0.5 step per
            // frame.
            yield return new WaitForSeconds(0);
        }
    }
    /// <summary>
    /// 初始化玩家场景内的精灵组
    /// </summary>
    private void InitStartGameSprite()
    {
        //销毁节点 根据加载的节点数量加载

        if (player.center.transform.childCount > 0)
        {
            // Destroy is deferred to the end of the frame, so childCount stays fixed during this
            // loop and every old knife is removed.
            for (int i = 0; i < player.center.transform.childCount; i++)
            {
                Destroy(player.center.transform.GetChild(i).gameObject);
            }
        }
        // Spawns KinfeNum fresh knives for the selected skin, each with that skin's sprite and the
        // center's layer.
        for (int i = 0; i < data.sprites[spritesNum].KinfeNum; i++)
        {
            GameObject obj = Instantiate(data.LeaderKinfe, player.center.transform);
            obj.GetComponent<SpriteRenderer>().sprite = data.sprites[spritesNum].KinfeSprite;
            obj.layer = player.center.gameObject.layer;
        }

        //更换图片
        player.gameObject.GetComponent<SpriteRenderer>().sprite = data.sprites[spritesNum].PlayerSprite;
        // The player's sprite and animator controller are replaced together so both match the same
        // skin entry.
        player.gameObject.GetComponent<Animator>().runtimeAnimatorController = data.sprites[spritesNum].ani;



    }
    /// <summary>
    /// 更换玩家精灵 包含飞刀
    /// </summary>
    private void ChangePlayerSprite()
    {
        // Reconciles the existing knife count with the new skin's KinfeNum instead of rebuilding,
        // and then reskins the knives. If the counts match, only the sprites change.
        if (player.center.transform.childCount == data.sprites[spritesNum].KinfeNum)
        {
            for (int i = 0; i < player.center.transform.childCount; i++)
            {
                player.center.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = data.sprites[spritesNum].KinfeSprite;
            }
        }
        else if (player.center.transform.childCount < data.sprites[spritesNum].KinfeNum)
        {
            // For example, 3 knives and KinfeNum 5 gives num 2, and the loop below then reskins
            // and relayers all 5.
            int num = data.sprites[spritesNum].KinfeNum - player.center.transform.childCount;//计算出添加的数量
            for (int i = 0; i < num; i++)
            {
                Instantiate(data.LeaderKinfe, player.center.transform);
            }
            for (int i = 0; i < player.center.transform.childCount; i++)
            {
                player.center.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = data.sprites[spritesNum].KinfeSprite;
                player.center.transform.GetChild(i).gameObject.layer = player.center.gameObject.layer;

            }
        }
        else if (player.center.transform.childCount > data.sprites[spritesNum].KinfeNum)
        {
            // For example, 6 knives and KinfeNum 4 destroys the first 2. Because Destroy is
            // deferred, the loop below still sees 6 children and also updates the ones being
            // removed.
            int num = player.center.transform.childCount - data.sprites[spritesNum].KinfeNum;//计算出删除的数量
            for (int i = 0; i < num; i++)
            {
                Destroy(player.center.transform.GetChild(i).gameObject);
            }
            for (int i = 0; i < player.center.transform.childCount; i++)
            {
                player.center.transform.GetChild(i).GetComponent<SpriteRenderer>().sprite = data.sprites[spritesNum].KinfeSprite;

            }
        }
        player.gameObject.GetComponent<SpriteRenderer>().sprite = data.sprites[spritesNum].PlayerSprite;
        player.gameObject.GetComponent<Animator>().runtimeAnimatorController = data.sprites[spritesNum].ani;

    }

    /// <summary>
    /// Saves the typed name, or "Player" when the field is empty.
    /// </summary>
    private void NameText()
    {
        if (nameText.text == string.Empty)
        {
            PlayerPrefs.SetString("Name", "Player");
        }
        else
        {
            PlayerPrefs.SetString("Name", nameText.text);
        }

    }
    /// <summary>
    /// 音乐初始化
    /// </summary>
    private void MusicInit()
    {
        // The SoundController is found here because Awake has already made sure one exists before
        // Start runs Init.
        if (PlayerPrefs.GetInt("Music") == 0)
        {
            FindObjectOfType<SoundController>().IsOpen = false;
            closeBtn.gameObject.SetActive(true);
        }
        else
        {
            FindObjectOfType<SoundController>().IsOpen = true;
            closeBtn.gameObject.SetActive(false);
            openBtn.gameObject.SetActive(true);

        }
    }
    /// <summary>
    /// Pressing the left mouse button (or a touch) sets the player's knife ring to attack, and
    /// releasing it sets defense. isCenterRig is cleared in both cases.
    /// </summary>
    private void PlayerMove()
    {
        if (Input.GetMouseButtonDown(0))
        {
            player.center.state = KinfeState.attack;
            player.center.isCenterRig = false;
        }
        if (Input.GetMouseButton(0))
        {

        }
        if (Input.GetMouseButtonUp(0))
        {
            player.center.state = KinfeState.defense;
            player.center.isCenterRig = false;
        }
    }

}
