/*
 * Runs a garbage sorting scene. Start attaches GarbageMove to the nine garbage objects, spawns a
 * looping hand hint and creates two hidden hint images under Canvas. Update advances a narration
 * state in clipStage: the first press plays the intro, the second clip follows when it ends, and
 * the closing clip plays once every garbage object is inactive. The wrong-hint image is faded back
 * to transparent whenever its alpha is above zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DumpAR : MonoBehaviour
{

    public GameObject garbage1;
    public GameObject garbage2;
    public GameObject garbage3;

    public GameObject garbage4;
    public GameObject garbage5;
    public GameObject garbage6;

    public GameObject garbage7;
    public GameObject garbage8;
    public GameObject garbage9;
    /// <summary>
    /// Static, so other code can reach the hint images through the class name. Each CreateImage
    /// call replaces them with the newest instances.
    /// </summary>
    public static Image isRight;
    public static Image isWrong;
    public AudioClip dumpClip1;
    public AudioClip dumpClip2;
    public AudioClip dumpClip3;

    [HideInInspector]
    public GameObject imageRight;
    [HideInInspector]
    public GameObject imageLeft;
    Vector3 direction;//方向
    AudioSource dumpAudioSource;
    bool wan = false;
    [HideInInspector]
    int clipStage = 0;
    GameObject hand;
    void Awake()
    {

        gameObject.AddComponent<AudioSource>();
        dumpAudioSource = GetComponent<AudioSource>();

    }

    void Start()
    {
        garbage1.AddComponent<GarbageMove>();
        garbage2.AddComponent<GarbageMove>();
        garbage3.AddComponent<GarbageMove>();
        garbage4.AddComponent<GarbageMove>();
        garbage5.AddComponent<GarbageMove>();
        garbage6.AddComponent<GarbageMove>();
        garbage7.AddComponent<GarbageMove>();
        garbage8.AddComponent<GarbageMove>();
        garbage9.AddComponent<GarbageMove>();

        hand = Instantiate(Resources.Load("hand_01") as GameObject);
        hand.transform.SetParent(transform);
        hand.transform.localRotation = Quaternion.Euler(-55, -78, 0);
        hand.transform.localPosition = new Vector3(3, 2.22f, -2.75f);
        // SetLoops(-1) repeats the move without end, so the hint keeps animating until the first
        // press hides it.
        hand.transform.DOLocalMove(new Vector3(2.3f, 4, 0.4f), 2).SetLoops(-1);
        CreateImage();
    }
    void CreateImage()
    {
        GameObject goRight = Resources.Load("dumpImageRight") as GameObject;
        imageRight = Instantiate(goRight);
        imageRight.name = "dumpImageRight";
        imageRight.transform.SetParent(GameObject.Find("Canvas").transform);
        imageRight.transform.localPosition = new Vector3(0, -700, 0);
        imageRight.transform.localScale = new Vector3(2, 2, 2);
        isRight = imageRight.GetComponent<Image>();
        // Alpha 0 keeps each image invisible while still active, until something raises its alpha.
        isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);

        GameObject goLeft = Resources.Load("dumpImageLeft") as GameObject;
        imageLeft = Instantiate(goLeft);
        imageLeft.name = "dumpImageLeft";
        imageLeft.transform.SetParent(GameObject.Find("Canvas").transform);
        imageLeft.transform.localPosition = new Vector3(0, 725, 0);
        imageLeft.transform.localScale = new Vector3(2, 2, 2);
        isWrong = imageLeft.GetComponent<Image>();
        isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);
    }
    public void ResetAll()
    {

    }
    /// <summary>
    /// 声音组件中没有声音文件，播放其他，第2为播放配音
    /// </summary>
    void PlaySound()
    {

        // clipStage is the narration stage. 0 means waiting for the first tap, 1 means the intro is
        // playing, 2 means the second clip has started, and 3 means finished. The second clip
        // starts only once the first has ended.
        if (!dumpAudioSource.isPlaying && clipStage == 1)
        {
            dumpAudioSource.clip = dumpClip2;
            dumpAudioSource.Play();
            clipStage = 2;
        }
        //当垃圾全部归类结束，隐藏提示图片，播放音频
        if (!garbage1.activeSelf && !garbage2.activeSelf && !garbage3.activeSelf && !garbage4.activeSelf &&
            !garbage5.activeSelf && !garbage6.activeSelf && !garbage7.activeSelf && !garbage8.activeSelf && !garbage9.activeSelf)
        {
            if (isWrong.color.a > 0)
            {
                isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);
            }
            if (isRight.color.a > 0)
            {
                isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
            }
            dumpAudioSource.clip = dumpClip3;
            dumpAudioSource.Play();
            clipStage = 3;

        }



    }

    void Update()
    {

        if (Input.GetMouseButtonDown(0))
        {
            // Only the first press in stage 0 counts; later presses do not restart the intro.
            if (clipStage == 0)
            {
                hand.SetActive(false);
                dumpAudioSource.clip = dumpClip1;
                dumpAudioSource.Play();
                clipStage = 1;
            }
        }
        if (clipStage <= 2)
        {
            PlaySound();
        }
        // Starts a 4 s tween toward alpha 0 on every frame in which the alpha is not yet zero.
        if (isWrong.color.a != 0)
        {
            isWrong.DOColor(new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0), 4);
        }
    }
}
