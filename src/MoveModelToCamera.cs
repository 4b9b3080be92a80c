/*
 * Makes a separate camera follow the EasyAR ARCamera smoothly. Awake finds or builds a child
 * Camera under EasyAR_Startup and keeps it inactive. While the object is not fixed, Update sets
 * the world center mode and, the first time, switches the camera on and moves RealityPlane under
 * it. While that camera is active, it eases toward the ARCamera pose each frame. SetFix turns only
 * the setup step on or off.
 */
using UnityEngine;
using EasyAR;
using DG.Tweening;

public class MoveModelToCamera : MonoBehaviour
{
    private ImageTargetBaseBehaviour easyImageTargetBehaviour;
    private Transform EasyAR;

    private Transform augmenter;
    private Transform mainCamera;
    private Transform myCamera;
    private ARCameraBaseBehaviour arc;

    private Transform realityPlane;
    private CreateARTexture arTexture;

    /// <summary>
    /// These are per-frame blend fractions. At 0.2, a gap of 1 shrinks to 0.8 and then 0.64, so the
    /// speed depends on frame rate.
    /// </summary>
    public float PosValue = 0.2f;
    public float RotValue = 0.3f;

    private bool FixObj = false;

    void Awake()
    {
        EasyAR = GameObject.Find("EasyAR_Startup").transform;
        augmenter = EasyAR.Find("ARCamera");
        mainCamera = GameObject.FindGameObjectWithTag("MainCamera").transform;
        myCamera = EasyAR.Find("Camera");
        if (myCamera == null)
        {
            GameObject cameraObj = new GameObject("Camera");
            cameraObj.transform.parent = EasyAR;
            Camera cameraCom = cameraObj.AddComponent<Camera>();
            cameraCom.CopyFrom(mainCamera.GetComponent<Camera>());
            // Layers 0 and 13 give the mask (1<<0)|(1<<13) = 8193.
            cameraCom.cullingMask = (1 << 0) | (1 << 13);
            cameraCom.fieldOfView = 36;
            cameraObj.AddComponent<FlareLayer>();
            cameraObj.AddComponent<GUILayer>();//加入GUILayer
            myCamera = cameraObj.transform;
        }
        myCamera.gameObject.SetActive(false);

        arc = augmenter.GetComponent<ARCameraBaseBehaviour>();

        realityPlane = mainCamera.Find("RealityPlane");
        arTexture = realityPlane.GetComponent<CreateARTexture>();

        easyImageTargetBehaviour=transform.parent.GetComponent<ImageTargetBaseBehaviour>();
    }

    void Start()
    {
    }

    void Update()
    {
        if (!FixObj)
        {
            if (arc)
            {
                arc.WorldCenter = ARCameraBaseBehaviour.CenterMode.FirstTarget;
            }

            // Guarded by activeInHierarchy, so this runs once per activation. RealityPlane sits
            // 495 units ahead of the new camera and is rotated to face it.
            if (!myCamera.gameObject.activeInHierarchy)
            {
                myCamera.gameObject.SetActive(true);
                realityPlane.parent = myCamera;
                arTexture.rendercamera = myCamera.GetComponent<Camera>();
                realityPlane.localPosition = new Vector3(0, 0, 495);
                realityPlane.localRotation = Quaternion.Euler(new Vector3(270, 0, 0));
                // With bit 0 cleared, objects on layer 0 are drawn by myCamera instead of the main
                // camera.
                mainCamera.GetComponent<Camera>().cullingMask &= ~(1 << 0);
                myCamera.GetComponent<Camera>().fieldOfView = mainCamera.GetComponent<Camera>().fieldOfView;
            }
        }


        if (myCamera.gameObject.activeInHierarchy)
        {
            // Within 0.1 the method returns before the Slerp, so rotation also stops updating.
            if ((Vector3.Distance(myCamera.localPosition, augmenter.localPosition) < 0.1f))
            {
                return;
            }

            myCamera.localPosition = Vector3.Lerp(myCamera.localPosition, augmenter.localPosition, PosValue);
            myCamera.rotation = Quaternion.Slerp(myCamera.rotation, augmenter.rotation, RotValue);
        }
    }

    /// <summary>
    /// When fix is true, the world center and activation setup are skipped, but an already active
    /// camera keeps following.
    /// </summary>
    public void SetFix(bool fix)
    {
        FixObj = fix;
    }
}
