/*
 * Loads audio assets from Resources on demand and caches them by name in one shared instance
 * obtained through GetInstance. The load path is mp3/<SoundType>/<SoundName>, so asset folders and
 * files must be named exactly like the enum members. Clear and AllClear drop entries so they are
 * loaded again on the next request.
 */
using UnityEngine;  
using System.Collections.Generic;
//**音效预加载
public class SoundPreloadMgr
{  
    private static SoundPreloadMgr m_instance;  
      
    /// <summary>  
    /// 音效名。（这个是写死的，如果有读文件的方法来取得的话就更那行了）  
    /// </summary>  
        public enum SoundName  
        {
            Drink, Dryearth, Machine, eat_15, unWell_15,fallDown_15,travel1,dianyixia, 
        }
    /// <summary>  
    /// 音效类型  
    /// </summary>  
        public enum SoundType{Dryearth,
            //*食品安全
            FoodSafety,
            //*中华小当家
            travel, common }  
      
    /// <summary>
    /// Values are whatever Resources.Load returned, so callers must cast them, for example to
    /// AudioClip.
    /// </summary>
    private Dictionary<string, object> soundDic =new Dictionary<string, object>();//存储游戏对象的字典  
    private string Path = "mp3";//这里就算配置文件的路径： mp3/travel/travel1..... 
  
    /// <summary>  
    /// 获取音效类型游戏对象（预设）  
    /// </summary>  
    /// <param name="sound">预设类型</param>  
    /// <param name="soundName">预设名（对应枚举SoundName）</param>  
    /// <returns></returns>  
        public object GetSoundPrefabs(SoundType sound = SoundType.travel, SoundName soundName = SoundName.travel1)//获取对象集合  
    {  
        // The key is only the sound name, not its type, so one name requested under two types
        // returns whatever was loaded first.
        if(soundDic.ContainsKey (soundName.ToString ()))// 如果已经加载过了那么直接返回  
        {  
            return soundDic [soundName.ToString()];  
        }  
        else {//否则找到游戏对象保存，再返回  

            Debug.Log("audiosouce" +Path+sound+soundName);
            object clip = Resources.Load(Path + "/" + sound + "/" + soundName);
            // A failed load is logged but still cached as null, so later calls for that name
            // return null until the entry is cleared.
            if (clip == null)
            {
                Debug.LogError("Path is Erroy!!");
            }
            soundDic.Add(soundName.ToString(), clip);//把配置文件保存到字典里缓存  
            return clip;
        }
    }
      
    //以下是公共的函数  
    public static SoundPreloadMgr GetInstance()  
    {  
        if (m_instance == null)  
        {  
            m_instance = new SoundPreloadMgr();  
        }  
        return m_instance;  
    }  
    public void AllClear()  
    {  
        soundDic.Clear();  
    }  
    /// <summary>
    /// The key is the string form of a SoundName member.
    /// </summary>
    public void Clear(string s)  
    {  
        soundDic.Remove(s);  
    }  
}
