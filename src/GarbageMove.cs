/*
 * Lets the player drag a garbage object with the mouse and sort it into one of three cans by
 * trigger contact. Start records the starting world positions of nine garbage objects by name.
 * OnMouseDown drags the object while the button is held, and OnTriggerStay checks the garbage name
 * against the can name. A correct can hides the object and flashes the shared DumpAR.isRight
 * image. A wrong can snaps the object back to its recorded start and fades in DumpAR.isWrong,
 * which Update then fades out.
 */
using DG.Tweening;
using EasyAR;
using UnityEngine;
using UnityEngine.UI;

public class GarbageMove : MonoBehaviour
{
    private Vector3 _vec3TargetScreenSpace;
    //将鼠标屏幕坐标转向世界场景坐标  
    private Vector3 _vec3TargetWorldSpace;
    //记录物体的位置信息  
    private Transform _trans;

    //记录鼠标的屏幕坐标  
    private Vector3 _vec3MouseScreenSpace;
    //与相机距离相关的偏移值  
    private Vector3 _vec3Offset;
    private Transform garbage1;
    int isDouble = 0;
    /// <summary>
    /// Start positions of garbage_06_01 to garbage_06_09, used to send a piece back after a wrong
    /// can; every one of those objects must be active in the scene when Start runs.
    /// </summary>
    Vector3 g1;
    Vector3 g2;
    Vector3 g3;
    Vector3 g4;
    Vector3 g5;
    Vector3 g6;
    Vector3 g7;
    Vector3 g8;
    Vector3 g9;
    // Use this for initialization    
    void Start()
    {
        _trans = transform;
        g1 = GameObject.Find("garbage_06_01").transform.position;
        g2= GameObject.Find("garbage_06_02").transform.position;
        g3 = GameObject.Find("garbage_06_03").transform.position;
        g4 = GameObject.Find("garbage_06_04").transform.position;
        g5 = GameObject.Find("garbage_06_05").transform.position;
        g6 = GameObject.Find("garbage_06_06").transform.position;
        g7 = GameObject.Find("garbage_06_07").transform.position;
        g8 = GameObject.Find("garbage_06_08").transform.position;
        g9 = GameObject.Find("garbage_06_09").transform.position;
    }

    //GUI的物体上，直接实现该方法  
    System.Collections.IEnumerator OnMouseDown()
    {
        //1、找到目标物体的世界坐标转屏幕坐标  
        _vec3TargetScreenSpace = Camera.main.WorldToScreenPoint(_trans.position);
        //2、将当前鼠标的坐标转向屏幕坐标  
        _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x,
                                            Input.mousePosition.y,
                                            _vec3TargetScreenSpace.z);
        // Keeps the grab point under the cursor: if the object is at world (1,0,5) and the cursor
        // maps to (1.2,0.1,5), the offset is (-0.2,-0.1,0), and each later cursor position gets
        // that offset added.
        _vec3Offset = _trans.position - Camera.main.ScreenToWorldPoint(_vec3MouseScreenSpace);

        // Runs as a coroutine, following the cursor at the object's original screen depth for as
        // long as the left button stays down.
        while (Input.GetMouseButton(0))
        {
            _vec3MouseScreenSpace = new Vector3(Input.mousePosition.x,
                                             Input.mousePosition.y,
                                             _vec3TargetScreenSpace.z);
            //3、将当前鼠标的屏幕坐标转成世界坐标+偏移量（防止抖动）  
            _vec3TargetWorldSpace = Camera.main.ScreenToWorldPoint(_vec3MouseScreenSpace) + _vec3Offset;
            //4、鼠标的世界坐标赋值给目标对象  
            _trans.position = _vec3TargetWorldSpace;

            // Keeps the dragged object from going below world y = 0.
            if (transform.position.y < 0)
                transform.position = new Vector3(transform.position.x, 0, transform.position.z);
            // Waits a physics step between moves so trigger contacts are checked along the drag.
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// Fires on every physics step while touching a can: 01 and 09 belong in can 01; 02, 03, 04,
    /// 06, 07 and 08 in can 03; 05 in can 01 or 02. Any other pairing with a can counts as wrong.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
            if (gameObject.name == "garbage_06_01" || gameObject.name == "garbage_06_09")
            {
                if (other.name == "garbagecan_06_01")
                {
                    // Correct can: the piece is deactivated, both indicator alphas are zeroed, and
                    // isRight plays a From colour tween so it flashes.
                    GetComponent<Rigidbody>().useGravity = true;
                    gameObject.SetActive(false);
                    GetComponent<Rigidbody>().useGravity = false;
                    DumpAR.isRight.color = new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0);
                    DumpAR.isWrong.color = new Color(DumpAR.isWrong.color.r, DumpAR.isWrong.color.g, DumpAR.isWrong.color.b, 0);
                    DumpAR.isRight.DOColor(new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0.5f), 3f).From(true);
                }
                else if (other.name == "garbagecan_06_02" || other.name == "garbagecan_06_03")
                {
                    // Wrong can: the piece snaps back to its recorded start, isRight is hidden,
                    // and isWrong fades to alpha 0.5 over half a second.
                    if (gameObject.name == "garbage_06_01")
                    {
                        transform.position = g1;
                    }
                    if (gameObject.name == "garbage_06_09")
                    {
                        transform.position = g9;
                    }
                    DumpAR.isRight.color = new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0);
                    DumpAR.isWrong.DOColor(new Color(DumpAR.isWrong.color.r, DumpAR.isWrong.color.g, DumpAR.isWrong.color.b, 0.5f), 0.5f);
                }
            }
            // name and gameObject.name give the same value on a component, so both forms in this
            // test check the GameObject's name.
            if (gameObject.name == "garbage_06_02" || name == "garbage_06_03" || gameObject.name == "garbage_06_04" || gameObject.name == "garbage_06_06" || gameObject.name == "garbage_06_07"
                || gameObject.name == "garbage_06_08")
            {
                if (other.name == "garbagecan_06_03")
                {
                    GetComponent<Rigidbody>().useGravity = true;
                    gameObject.SetActive(false);
                    GetComponent<Rigidbody>().useGravity = false;
                    DumpAR.isRight.color = new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0);
                    DumpAR.isWrong.color = new Color(DumpAR.isWrong.color.r, DumpAR.isWrong.color.g, DumpAR.isWrong.color.b, 0);
                    DumpAR.isRight.DOColor(new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0.5f), 2f).From(true);
                }
                else if (other.name == "garbagecan_06_02" || other.name == "garbagecan_06_01")
                {
                    // Picks the start position that matches this piece's name; 05 and the others
                    // are handled in their own branches.
                    switch (name)
                    {
                        case "garbage_06_02":
                            transform.position = g2;
                            break;
                        case "garbage_06_03":
                            transform.position = g3;
                            break;
                        case "garbage_06_04":
                            transform.position = g4;
                            break;
                        case "garbage_06_06":
                            transform.position = g6;
                            break;
                        case "garbage_06_07":
                            transform.position = g7;
                            break;
                        case "garbage_06_08":
                            transform.position = g8;
                            break;
                    }
                    DumpAR.isRight.color = new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0);
                    DumpAR.isWrong.DOColor(new Color(DumpAR.isWrong.color.r, DumpAR.isWrong.color.g, DumpAR.isWrong.color.b, 0.5f), 0.5f);
                }
            }
            // For 05 the rule is reversed compared with the other group: cans 01 and 02 are
            // correct and can 03 is wrong.
            if (gameObject.name == "garbage_06_05")
            {
                if (other.name == "garbagecan_06_02" || other.name == "garbagecan_06_01")
                {
                    DumpAR.isRight.color = new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0);
                    DumpAR.isWrong.color = new Color(DumpAR.isWrong.color.r, DumpAR.isWrong.color.g, DumpAR.isWrong.color.b, 0);
                    DumpAR.isRight.DOColor(new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0.5f), 2f).From(true);
                    GetComponent<Rigidbody>().useGravity = true;
                    gameObject.SetActive(false);
                    GetComponent<Rigidbody>().useGravity = false;
                }
                else if (other.name == "garbagecan_06_03")
                {
                    transform.position = g5;
                    DumpAR.isRight.color = new Color(DumpAR.isRight.color.r, DumpAR.isRight.color.g, DumpAR.isRight.color.b, 0);
                    DumpAR.isWrong.DOColor(new Color(DumpAR.isWrong.color.r, DumpAR.isWrong.color.g, DumpAR.isWrong.color.b, 0.5f), 0.5f);
                }
            }
    }
    /// <summary>
    /// While isWrong is visible, every GarbageMove instance starts a 4-second fade to alpha 0 on
    /// each frame until the alpha reaches zero.
    /// </summary>
    private void Update()
    {
        if (DumpAR.isWrong.color.a != 0)
        {
            DumpAR.isWrong.DOColor(new Color(DumpAR.isWrong.color.r, DumpAR.isWrong.color.g, DumpAR.isWrong.color.b, 0), 4);
        }
    }
}
