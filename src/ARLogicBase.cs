/*
 * Base component for AR scene logic that keeps lock and lose flags, walks a model's child tree to
 * switch Coloring3D fixing and texture capture, and plays voice clips through a VoiceManager found
 * by name. Subclasses override the empty virtual hooks and may extend SetObjFix. SetObjFix ties
 * the helpers together: it resets texTimer, fixes or unfixes every node under "color mesh", and on
 * unfix schedules CreateFixTexture and captures each node's texture with a growing delay. isLose
 * always mirrors the last value passed to SetObjFix.
 */
using UnityEngine;

public class ARLogicBase : MonoBehaviour
{
    protected bool hasMovie = false;
    protected bool isLock = false;
    protected bool isLose = false;
    /// <summary>
    /// Cached VoiceManager; PlayVoice looks it up by the object name "ARVoice" only while it is
    /// still null, and subclasses may assign it directly.
    /// </summary>
    protected VoiceManager script;
    protected string playStr = "";//显示已播放完的音频路径
    //以下用于语音的暂停
    protected bool hq = false;
    [HideInInspector]
    public int moviePosition;
    [HideInInspector]
    public int duration;
    //切屏修正
    private float texTimer = 1;
    //锁定设置
    public virtual void SetLockCamera(bool lockCamera) 
    {
    }
    //重置状态
    public virtual void ResetAll()
    {
    }
    //絶技
    public virtual void Skill()
    {
    }
    /// <summary>
    /// 显示游戏采用强行设置脚本参数方式，以保证显示的动态效果不变
    /// </summary>
    public virtual void OnGameShow()
    {
    }
    public virtual void OnGameHide()
    {
    }
    /// <summary>
    /// get锁定
    /// </summary>
    /// <returns></returns>
    public bool IsLockCamera()
    {
        return isLock;
    }
    public void SetIsLose(bool lose)
    {
        isLose = lose;
    }
    public bool IsLose()
    {
        return isLose;
    }
    /// <summary>
    /// 设置Coloring3D脚本控制机构是否固定
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="enabled">是否固定机构</param>
    public void SetScriptFixNew(GameObject obj, bool enabled)
    {
        if (obj == null) return;
        Coloring3D script = obj.GetComponent<Coloring3D>();
        if (script != null)
        {
            script.SetFixNew(enabled);
        }
    }
    /// <summary>
    /// 设置Coloring3D脚本控制机构是否固定
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="enabled">是否固定机构</param>
    public void SetScriptFix(GameObject obj, bool enabled)
    {
        if (obj == null) return;
        Coloring3D script = obj.GetComponent<Coloring3D>();
        if (script != null)
        {
            if (enabled)
                script.SetFix();
            else
                script.SetUnFix();
        }
    }
    /// <summary>
    /// 设置整个模型，是否为固定状态
    /// </summary>
    /// <param name="fix"></param>
    public virtual void SetObjFix(bool fix)
    {
        // Restarting at 0.1 keeps the capture delays from growing across repeated unfix calls.
        texTimer = 0.1f;
        Transform model = transform.FindChild("color mesh");
        if (model)
        {
            SetAllFix(model, fix);
            //取游戏画面及图片
            if (fix == false)
            {
                // Invoke reads texTimer now (0.1 s), before CreateAllTexture raises it, so the
                // plane texture is fixed before the first node capture at 0.101 s.
                Invoke("CreateFixTexture", texTimer);
                CreateAllTexture(model);
            }
        }
        // A fixed model is recorded as lost, an unfixed one as not lost.
        SetIsLose(fix);
    }
    /// <summary>
    /// 设置模块显示层级，hide 或 show
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="layer">hide 或 show</param>
    public void SetAllLayer(Transform trans, string layer)
    {
        // Children are handled before the node itself, so the whole subtree gets the named layer.
        for (int i = 0; i < trans.childCount; i++)
            SetAllLayer(trans.GetChild(i), layer);
        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }
    /// <summary>
    /// 设置所有机构固定
    /// </summary>
    public void SetAllFix(Transform trans, bool enabled)
    {
        for (int i = 0; i < trans.childCount; i++)
            SetAllFix(trans.GetChild(i), enabled);
        // Post-order like SetAllLayer; nodes without Coloring3D are skipped by SetScriptFixNew.
        SetScriptFixNew(trans.gameObject, enabled);
    }
    //取贴图
    public void CreateTextureAR(GameObject obj)
    {
        if (obj == null) return;
        Coloring3D script = obj.GetComponent<Coloring3D>();
        if (script != null)
        {
            // The pre-increment passes the raised value, so captures are staggered: with three
            // Coloring3D nodes after SetObjFix(false) they get 0.101, 0.102 and 0.103 s, deepest
            // children first.
            script.CreateTexture(texTimer += 0.001f);
        }
    }
    //取自身及 子贴图
    public void CreateAllTexture(Transform trans)
    {
        for (int i = 0; i < trans.childCount; i++)
            CreateAllTexture(trans.GetChild(i));
        CreateTextureAR(trans.gameObject);
    }
    /// <summary>
    /// 修正第一帧画面层级
    /// </summary>
    void CreateFixTexture()
    {
        // Needs a scene object named "RealityPlane" with CreateARTexture; if GameObject.Find
        // returns null, the GetComponent call throws.
        CreateARTexture arTexture = (CreateARTexture)GameObject.Find("RealityPlane").GetComponent(typeof(CreateARTexture));
        arTexture.CreateFixTexture();
    }
    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="clip"></param>
    public void PlayVoice(AudioClip clip)
    {
        if (script == null)
        {
            GameObject voice = GameObject.Find("ARVoice");
            if (voice)
            {
                script = voice.GetComponent<VoiceManager>();
            }
        }
        // clip must be non-null, since its name is read before the VoiceManager check.
        Debug.Log("PlayVoice:" + clip.name);
        if (script)
        {
            script.PlayAudioClip(clip, 0, false);
            // playStr and hq change only when a VoiceManager was found, so a failed lookup leaves
            // the pause state untouched.
            playStr = clip.name;
            hq = true;
        }
    }
}
