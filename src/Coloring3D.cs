/*
 * Projects the four corners of the parent image target into the render camera's viewport and
 * passes them to this object's material as vectors p0 to p3, with the camera image from
 * CreateARTexture as its texture. While not fixed, each render refreshes the corners and shows the
 * live RenderTexture. A capture stores the corners in fixPos along with a Texture2D, and
 * SetFixNew(true) reapplies that pair so the image stays frozen while the target moves.
 */
using UnityEngine;
using UnityEngine.UI;
using EasyAR;

public class Coloring3D : MonoBehaviour
{

    private GameObject realityPlane;
    public Camera rendercamera;

    /// <summary>
    /// Target corners in its local plane at y = 0, filled by Init from the target's Size.
    /// </summary>
    private Vector3[] marks;
    private Vector2 sizeVector2;
    public Material cubeMat = null;

    private Vector2 webcamTex2ScreenScale;


    private ImageTargetBaseBehaviour imageTargetBehaviour;

    private bool fix;
    private Vector3[] screenPos;

    private RenderTexture renderTexture;
    private Texture2D myTexture2D;
    private Camera newCam;
    private GameObject camGo;
    private Vector4[] fixPos;
    private float texW, texH;
    /// <summary>
    /// True from CreateTexture or CreateTextureAtOnce until DoCreate; meanwhile every SetFixPos()
    /// call also stores the corners into fixPos.
    /// </summary>
    private bool needCreate = false;

    // Use this for initialization
    void Awake()
    {
        renderTexture = null;
        myTexture2D = null;
        newCam = null;
        camGo = null;
        fix = false;
        fixPos = new Vector4[4];
        screenPos = new Vector3[4];
        marks = new Vector3[4];
        sizeVector2 = new Vector2();
        Init();
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Runs from Awake, so the RealityPlane and CameraDevice objects and a parent
    /// ImageTargetBaseBehaviour must already exist at that point.
    /// </summary>
    public void Init()
    {
        realityPlane = GameObject.Find("RealityPlane");
        rendercamera = realityPlane.GetComponent<CreateARTexture>().rendercamera;
        imageTargetBehaviour = transform.GetComponentInParent<ImageTargetBaseBehaviour>();
        print(imageTargetBehaviour);
        sizeVector2 = imageTargetBehaviour.Size;

        // i = 0..3 give the (x, z) signs (-1,-1), (1,-1), (-1,1), (1,1); for a Size of (2, 1),
        // corner 3 is (1, 0, 0.5).
        for (int i = 0; i < marks.Length; i++)
        {
            float x = -1f, z = -1f;
            if ((i + 1) % 2 == 0)
                x = 1f;
            else
                x = -1f;

            if (i >= 2)
                z = 1f;

            marks[i] = new Vector3(sizeVector2.x / 2 * x, 0, sizeVector2.y / 2 * z);
        }

        SkinnedMeshRenderer skin = transform.GetComponent<SkinnedMeshRenderer>();
        // Only fills an empty cubeMat; Renderer.material returns this renderer's own instance, so
        // the vectors set later affect only this object.
        if (cubeMat == null)
        {
            if (skin != null)
            {
                cubeMat = skin.material;
            }
            else
            {
                cubeMat = transform.GetComponentInChildren<MeshRenderer>().material;
            }
        }
        CameraDeviceBaseBehaviour device = GameObject.Find("CameraDevice").GetComponent<CameraDeviceBaseBehaviour>();
        if (device)
        {
            texW = device.CameraSize.x;
            texH = device.CameraSize.y;
        }
    }

    private void SetupScale()
    {
        Texture tex = realityPlane.GetComponent<Renderer>().material.GetTexture("_MainTex");


        CameraDeviceBaseBehaviour device = GameObject.Find("CameraDevice").GetComponent<CameraDeviceBaseBehaviour>();
        if (device)
        {
            texW = device.CameraSize.x;
            texH = device.CameraSize.y;
        }

        cubeMat.mainTexture = tex;



        //修正物体，忽略摄像头像素不一致问题
        webcamTex2ScreenScale.x = 1;
        webcamTex2ScreenScale.y = 1;
        for (int i = 0; i < marks.Length; i++)
        {
            // Offsets each corner by the target's world position; only rotation-free translation is
            // taken into account.
            Vector3 mark = marks[i] + imageTargetBehaviour.transform.position;
            Vector4 uv = AdjustUV(rendercamera.WorldToViewportPoint(mark));
            string posName = string.Format("p{0}", i);
            cubeMat.SetVector(posName, uv);

            screenPos[i] = uv;
        }


    }

    /// <summary>
    /// Returns viewport x and flipped y multiplied by depth, with depth kept in z, so dividing the
    /// first two by the third gives the coordinates back. Example: viewport (0.25, 0.75, 4) becomes
    /// (1, 1, 4, 1).
    /// </summary>
    private Vector4 AdjustUV(Vector3 v)
    {
        float x = FixWebcamTextureToScreenUV(v.x, webcamTex2ScreenScale.x);
        float y = FixWebcamTextureToScreenUV(v.y, webcamTex2ScreenScale.y);
        return new Vector4(x * v.z, (1.0f - y) * v.z, v.z, 1);
    }

    /// <summary>
    /// Scales a 0..1 coordinate about 0.5: scale 1 returns value unchanged, and scale 0.5 maps 0.2
    /// to 0.25 + 0.1 = 0.35.
    /// </summary>
    private float FixWebcamTextureToScreenUV(float value, float scale)
    {
        return (1.0f - scale) * 0.5f + value * scale;
    }

    /// <summary>
    /// Called for each camera about to render the object, so the corners follow the target every
    /// frame until fix is set; an inactive target keeps the last values.
    /// </summary>
    void OnWillRenderObject()
    {
        if (imageTargetBehaviour == null || !imageTargetBehaviour.isActiveAndEnabled)
            return;
        if (!fix)
            onFix();
    }

    void SetFixPos()
    {
        //修正物体，忽略摄像头像素不一致问题
        webcamTex2ScreenScale.x = 1;
        webcamTex2ScreenScale.y = 1;
        if (marks == null) return;
        for (int i = 0; i < marks.Length; i++)
        {
            Vector3 mark = marks[i] + imageTargetBehaviour.transform.position;
            Vector4 uv = AdjustUV(rendercamera.WorldToViewportPoint(mark));
            string posName = string.Format("p{0}", i);
            cubeMat.SetVector(posName, uv);
            if (needCreate)
                fixPos[i] = uv;
        }


    }

    /// <summary>
    /// Fetches the RenderTexture lazily, since it stays null until CreateARTexture has rendered
    /// once. With fix set, copies its texW by texH pixels into myTexture2D; otherwise shows the
    /// live RenderTexture.
    /// </summary>
    void onFix()
    {
        SetFixPos();
        if (renderTexture == null)
        {
            CreateARTexture render = GameObject.Find("RealityPlane").GetComponent<CreateARTexture>();
            if (render == null)
            {
                print("no CreateARTexture");
            }
            else
            {
                renderTexture = render.GetRenderTexture();
            }
        }

        if (fix)
        {
            if (myTexture2D == null)
                myTexture2D = new Texture2D((int)texW, (int)texH);

            RenderTexture.active = renderTexture;
            myTexture2D.ReadPixels(new Rect(0, 0, texW, texH), 0, 0);
            myTexture2D.Apply();
            RenderTexture.active = null;
            if(cubeMat!=null)
                cubeMat.mainTexture = myTexture2D;
        }
        else
        {
            if (cubeMat != null)
                cubeMat.mainTexture = renderTexture;
        }

    }

    /// <summary>
    /// Records the current corners into fixPos while needCreate is still true, takes the Texture2D
    /// that CreateARTexture.CreateFixTexture fills, then ends the pending capture.
    /// </summary>
    public void DoCreate()
    {

        SetFixPos();
        CreateARTexture render = GameObject.Find("RealityPlane").GetComponent<CreateARTexture>();
        myTexture2D = render.GetFixTexture();

        needCreate = false;
        print("CreateTexture OK");
    }

    /// <summary>
    /// DoCreate runs after timer seconds through Invoke; fixPos ends with the corners that DoCreate
    /// itself records.
    /// </summary>
    public void CreateTexture(float timer)
    {
        needCreate = true;
        Invoke("DoCreate", timer);
    }

    public void CreateTextureAtOnce()
    {
        needCreate = true;
        DoCreate();
    }

    /// <summary>
    /// True stops live updates and, when a material and a captured texture both exist, restores the
    /// saved corners and texture; false only clears the flag, and the live view returns on the next
    /// render.
    /// </summary>
    public void SetFixNew(bool value)
    {
        fix = value;
        if (fix)
        {
            if (cubeMat != null && myTexture2D != null)
            {
                for (int i = 0; i < marks.Length; i++)
                {
                    string posName = string.Format("p{0}", i);
                    cubeMat.SetVector(posName, fixPos[i]);
                }
                cubeMat.mainTexture = myTexture2D;
            }
        }
    }

    public Vector4[] GetFixPos()
    {
        return fixPos;
    }

    public void SetFixPos(Vector4[] pos)
    {
        for (int i = 0; i < marks.Length; i++)
        {
            fixPos[i] = pos[i];
        }
    }

    /// <summary>
    /// Sets fix first so onFix takes the snapshot branch and copies the current camera image.
    /// </summary>
    public void SetFix()
    {
        fix = true;
        onFix();
    }

    public void SetUnFix()
    {
        fix = false;
    }

    void OnDestroy()
    {
        if (newCam)
        {
            DestroyImmediate(newCam.gameObject);
        }
        if (camGo)
        {
            DestroyImmediate(camGo);
        }
    }


}
