/*
 * Lets the object be dragged with the mouse when it is pressed over its collider, using the
 * RenderCamera found in Awake and keeping the object's depth from that camera fixed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ToothPaste : MonoBehaviour
{
    private Vector3 _vec3TargetScreenSpace;

    private Vector3 _vec3TargetWorldSpace;

    private Transform _trans;

    private Vector3 _vec3MouseScreenSpace;

    private Vector3 _vec3Offset;

    private Camera toothPasteCamera;
    private void Start()
    {  }
    void Awake()
    {
        _trans = transform;
        toothPasteCamera = GameObject.Find("RenderCamera").GetComponent<Camera>();
    }

    IEnumerator OnMouseDown()
    { 
        _vec3TargetScreenSpace = toothPasteCamera.WorldToScreenPoint(_trans.position);
        _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
        // The offset between object and cursor is taken once, at the press, so the object keeps
        // its grab point instead of jumping to the cursor. The loop then moves it on each fixed
        // step until the button is released.
        _vec3Offset = _trans.position - toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace);
        while (Input.GetMouseButton(0))
        {
            _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, _vec3TargetScreenSpace.z);
            _vec3TargetWorldSpace = toothPasteCamera.ScreenToWorldPoint(_vec3MouseScreenSpace) + _vec3Offset;
            _trans.position = _vec3TargetWorldSpace; 
            yield return new WaitForFixedUpdate();
        }
    }
    void Update()
    {
    }
}
