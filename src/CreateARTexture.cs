/*
 * Keeps a hidden camera under RealityPlane that copies RenderCamera's settings on each render,
 * then takes its own local pose and draws into a RenderTexture sized to the camera device
 * resolution. Setup happens lazily in OnWillRenderObject, so GetRenderTexture returns null until
 * the plane has rendered; CreateFixTexture then copies that texture into the Texture2D returned by
 * GetFixTexture.
 */
using UnityEngine;
using EasyAR;

public class CreateARTexture : MonoBehaviour
{

    public RenderTexture renderTexture;
    private Texture2D myTexture2D;
    private Camera newCam;
    private GameObject camGo;
    private GameObject realityPlane;
    public Camera rendercamera;

    private float texW, texH;


    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        realityPlane = GameObject.Find("RealityPlane");
        rendercamera = GameObject.Find("RenderCamera").GetComponent<Camera>();
        renderTexture = null;
        myTexture2D = null;
        newCam = null;
        camGo = null;

    }

    void OnWillRenderObject()
    {
		if (newCam == null)
		{
			camGo = new GameObject("__cam");
			newCam = camGo.AddComponent<Camera>();
			camGo.transform.parent = realityPlane.transform;
			newCam.hideFlags = HideFlags.HideAndDontSave;
			newCam.depth = 0;
			newCam.cullingMask = 31;
		}

		// CopyFrom also copies the source camera's transform and settings, so the local pose and
		// targetTexture are set after it on every render.
		newCam.CopyFrom(rendercamera);

		camGo.transform.localPosition = new Vector3(0, -realityPlane.transform.localPosition.z, 0);
		// Euler(270, 0, 0) turns the camera's forward onto the parent's local +Y axis.
		camGo.transform.localRotation = Quaternion.Euler(270.0f, 0.0f, 0.0f);

		if (renderTexture == null)
		{
			CameraDeviceBaseBehaviour device = GameObject.Find("CameraDevice").GetComponent<CameraDeviceBaseBehaviour>();
			if (device)
			{
				texW = device.CameraSize.x;
				texH = device.CameraSize.y;
				print("device.CameraSize " + texW + " ; " + texH);

			}
			else
			{
				print("device.CameraSize null");
			}
			renderTexture = new RenderTexture((int)texW, (int)texH, -50);
		}
		if (myTexture2D == null)
		{
			myTexture2D = new Texture2D((int)texW, (int)texH);
		}
		newCam.targetTexture = renderTexture;

	}

	// Update is called once per frame
	void Update()
	{

	}

	public RenderTexture GetRenderTexture()
	{
		return renderTexture;
	}

    /// <summary>
    /// Needs OnWillRenderObject to have run first, since renderTexture and myTexture2D are created
    /// there.
    /// </summary>
    public void CreateFixTexture()
    {

        RenderTexture.active = renderTexture;
        myTexture2D.ReadPixels(new Rect(0, 0, texW, texH), 0, 0);
        myTexture2D.Apply();
        RenderTexture.active = null;
        print("CreateARTexture CreateFixTexture OK");
    }

    public Texture2D GetFixTexture()
    {

        return myTexture2D;
    }

}
