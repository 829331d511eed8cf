using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds a sprite by name in a sprite atlas under Resources; each atlas is loaded once.
/// </summary>
public class PPTextureManage
{
    private static PPTextureManage m_Instance;
    private Dictionary<string, Sprite[]> atlasDic = new Dictionary<string, Sprite[]>();

    public static PPTextureManage instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = new PPTextureManage();
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// 从图集中加载图片，找不到时返回null
    /// </summary>
    public Sprite LoadAtlasSprite(string atlasName, string spriteName)
    {
        if (!atlasDic.ContainsKey(atlasName))
        {
            atlasDic.Add(atlasName, Resources.LoadAll<Sprite>(atlasName));
        }
        Sprite[] sprites = atlasDic[atlasName];
        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].name == spriteName)
            {
                return sprites[i];
            }
        }
        return null;
    }
}
