using UnityEngine;
using EasyAR;

public class PlayMovie : MonoBehaviour
{
    /// <summary>
    /// 视频播放结束
    /// </summary>
    public bool isFinish = false;

    /// <summary>
    /// 视频播放主脚本
    /// </summary>
    [SerializeField]
    public VideoPlayerBaseBehaviour videoPlay;

    //******2D视频播放需要参数*****
    /// <summary>
    /// 是否打开视频
    /// </summary>
    bool isOpen = false;
    /// <summary>
    ///视频正在播放中片段
    /// </summary>
    bool isPlayingAtPos = false;
    /// <summary>
    /// 运行计时器
    /// </summary>
    float timer = 0f;

    /// <summary>
    /// 开始位置
    /// </summary>
    public int position;
    /// <summary>
    /// 播放持续时间
    /// </summary>
    public int duration;

   
    // Use this for initialization
    void Awake()
    {      //播放原视频
        videoPlay = GetComponent<VideoPlayerBaseBehaviour>();
    }

    /// <summary>
    /// The file name is the parent's name with its last 7 characters dropped, read from
    /// persistentDataPath/AR; shorter names throw.
    /// </summary>
    public void StartPlay()
    {   //传入接收到的播放开始位置、播放时长

        isFinish = false;
        //*打开视频 （指定位置开始播放）
        videoPlay.Path = Application.persistentDataPath + "/AR/" + transform.parent.name.Substring(0, transform.parent.name.Length - 7) + ".mp4";
        videoPlay.Storage = StorageType.Absolute;
        // The card's scene is hidden while the clip plays and shown again on the "AR" layer when
        // it ends.
        SetAllLayer(transform.parent.GetChild(0),"Hide");
        videoPlay.Open();
        isOpen = true;
    }
    // Update is called once per frame
    void Update()
    {
        // Seeking is retried each frame after Open until it succeeds, then play starts from
        // position.
        if (isOpen && videoPlay.Seek(position))
        {    //打开视频并设置视频起始播放时间点
            print("SEEkche\n                    nggong");
            videoPlay.Play();//播放 
            isPlayingAtPos = true;
            isOpen = false; 
        }  //设置播放结束时间 视频自动停止
        if (isPlayingAtPos)
        {
            timer += Time.deltaTime;
            // duration is in milliseconds; with 5000 the clip stops after 5 seconds of play.
            if (timer * 1000 > duration)
            {
                print("视频播放完----------");
                timer = 0;
                isPlayingAtPos = false;

                videoPlay.Stop();
                videoPlay.Close();
                isFinish = true;//打开异界遮挡物
                SetAllLayer(transform.parent.GetChild(0),"AR");
            }
        }
    }

    /// <summary>
    /// Nothing shown subscribes this handler; unlike the timed stop it also hides the plane.
    /// </summary>
    private void VideoPlay_VideoReachEndEvent(object sender, System.EventArgs e)
    {   //视频播放完毕触发事件
        videoPlay.Stop();//停止在点击位置
        videoPlay.Close();//关闭
        isFinish = true;//打开异界遮挡物
        SetAllLayer(transform.parent.GetChild(0),"AR");
        gameObject.SetActive(false);
    }
    /// <summary>
    /// 设置物体及其子物体的所有层级
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="layer"></param>
    public void SetAllLayer(Transform trans,string layer){
        for (int i = 0; i < trans.childCount; i++)
            SetAllLayer(trans.GetChild(i),layer);
        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }
}
