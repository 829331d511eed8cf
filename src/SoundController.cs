/*
 * Keeps one set of audio sources alive across scenes and plays them by name through the static
 * Instance. Start maps each clip in aduios by its name for PlayDefeatMusic, while PlayMusic and
 * CloseMusic look up a child object of that name. IsOpen gates the play calls but not CloseMusic.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public static SoundController Instance;
    /// <summary>
    /// 打击匕首音乐
    /// </summary>
    public AudioSource defeatSource;
    //失败提示音乐
    public AudioSource loser;
    //提示音乐
    public AudioSource snicker;
    /// <summary>
    /// 打击匕首字典
    /// </summary>
    public Dictionary<string, AudioClip> musicDic = new Dictionary<string, AudioClip>();
    /// <summary>
    /// 打击匕首音频文件夹
    /// </summary>
    public List<AudioClip> aduios = new List<AudioClip>();
    public bool IsOpen = true;

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }
    private void Start()
    {
        for(int i = 0;i < aduios.Count;i++)
        {
            //获取文件夹下音频文件的名字保存到集合中
            musicDic.Add(aduios[i].name, aduios[i]);
        }
    }

    /// <summary>
    /// 打击音乐播放
    /// </summary>
    /// <param name="musicName"></param>
    public void PlayDefeatMusic(string musicName)
    {
        if (IsOpen)
        {
            defeatSource.clip = musicDic[musicName];
            defeatSource.Play();
        }
    }

    /// <summary>
    /// 分开音乐播放控制
    /// </summary>
    /// <param name="name"></param>
    public void PlayMusic(string name)
    {
        if (IsOpen)
        {
            // Plays the AudioSource on the child with this exact name, such as the "Btn" or
            // "Result" children that InGame uses.
            transform.Find(name).GetComponent<AudioSource>().Play();
        }
    }

    /// <summary>
    /// 分开音乐关闭
    /// </summary>
    /// <param name="name">传入音效名字</param>
    public void CloseMusic(string name)
    {
        transform.Find(name).GetComponent<AudioSource>().Pause();
    }
}
