/*
 * Drags the toothbrush with the mouse and counts germ hits. Pressing the button snaps the brush
 * toward the cursor and starts a drag loop. On each fixed step while the button is held, the loop
 * keeps the brush under the cursor and raycasts from RenderCamera, switching off any object whose
 * name contains bacteria_02. The static count is read and zeroed by TeethAR. Releasing the button
 * returns the brush to a fixed rest position and shows the tap hint again after 0.3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeethMove : MonoBehaviour
{
    //绑定一个射线线条
    public GameObject rayLine;
    private Vector3 _vec3TargetScreenSpace;

    private Vector3 _vec3TargetWorldSpace;

    private Transform _trans;

    private Vector3 _vec3MouseScreenSpace;

    private Vector3 _vec3Offset;

    private Camera toothPasteCamera;

    private LineRenderer linerenderer;

    /// <summary>
    /// Static, so it is shared with TeethAR, which zeroes it on success. Each germ hit adds one; a
    /// hit germ is deactivated, so it cannot be hit again until it is reactivated.
    /// </summary>
    public static int count;

    [HideInInspector]
    public GameObject teethClick;

    private GameObject bacteria2;

    void Start()
    {
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
        // The hint model is loaded from Resources, put on the Hide layer and parented 0.2 above
        // the brush, so it moves with the brush.
        teethClick = Instantiate(Resources.Load("zhishi_01") as GameObject);
        SetAllLayer(teethClick.transform, "Hide");
        teethClick.transform.SetParent(transform);
        teethClick.transform.localPosition = new Vector3(0, 0.2f, 0);
        bacteria2 = GameObject.Find("bacteria_02_02");
        gameObject.transform.Rotate(Vector3.up * Time.deltaTime * 180, 180);
        transform.localPosition = new Vector3(4.816936f, 2.456021f, -4.111933f);
    }

    void SetAllLayer(Transform trans, string layer)
    {
        // Each child's subtree is relabelled before the node itself, so the whole hierarchy is
        // covered depth-first.
        for (int i = 0; i < trans.childCount; ++i)
            SetAllLayer(trans.GetChild(i), layer);

        trans.gameObject.layer = LayerMask.NameToLayer(layer);
    }




    void Awake()
    {
        _trans = transform;
        toothPasteCamera = GameObject.Find("RenderCamera").GetComponent<Camera>();
    }

    IEnumerator OnMouseDown()
    {
        teethClick.SetActive(false);
        _vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);
        _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
        // The offset keeps the grab point under the cursor. With the brush at (1,2,3) and the
        // cursor mapping to (0.8,2,3), the offset is (0.2,0,0); a later cursor point of (1.5,2,3)
        // puts the brush at (1.7,2,3). Depth stays at the brush's screen z from the moment of the
        // press.
        _vec3Offset = _trans.position - toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace); 
        while (Input.GetMouseButton(0))
        {
            if (Input.GetMouseButtonDown(0))
            {
                Debug.Log(_trans.position);
            }
            if (Input.GetMouseButtonUp(0))
            {
                Debug.Log(_trans.position);
            }
            _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
            _vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace) + _vec3Offset;
            _trans.position = _vec3TargetWorldSpace;
            //3d射线
            Ray ray;
            RaycastHit hit;

            ray = toothPasteCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hit))
            {
                if (hit.collider.gameObject.name.Contains("bacteria_02"))
                {
                    Debug.Log("检测到了");
                    hit.collider.gameObject.SetActive(false);
                    count++;
                }
            }
            Debug.DrawLine(ray.origin, hit.point, Color.red);
            yield return new WaitForFixedUpdate();
        }
    }
    //点击刷牙屏幕复原

    IEnumerator Settrue()
    {
        yield return new WaitForSeconds(0.3f);
        teethClick.SetActive(true);
    }
    void Update()
    {
        //点击后隐藏指示物
        if(Input.GetMouseButtonDown(0))
        {
            teethClick.SetActive(false);
            Move();
            StartCoroutine("OnMouseDown");
        }
          
        if(Input.GetMouseButtonUp(0))
        {
            transform.localPosition = new Vector3(4.816936f, 2.456021f, -4.111933f);
            StartCoroutine("Settrue");
            
        }
        // Clamps the brush's world Z to that of bacteria_02_02. With the germ at z -4 and the
        // brush at -3.5, the brush is set to -4. The check is skipped if that germ was not found
        // in Start.
        if (bacteria2!=null)
        {
            if(transform.position.z > bacteria2.transform.position.z)
            {
                transform.position = new Vector3(transform.position.x, transform.position.y, bacteria2.transform.position.z);
            }
        }
    }

    void Move()
    {
        // A ray from Camera.main decides the case. A click on the brush itself leaves it in place;
        // anything else writes RenderCamera's world point for the cursor, at the brush's current
        // depth, into the brush's local position.
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            if (hit.collider.name == "toothbrush1_02_01")
            {
                Debug.Log("dadda");
            }
            else
            {
                _vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);
                _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
                _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
                _vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace);
                _trans.localPosition = _vec3TargetWorldSpace;
            }
        }
        else
        {
            _vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);
            _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
            _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
            _vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace);
            _trans.localPosition = _vec3TargetWorldSpace;
        }

    }
}
