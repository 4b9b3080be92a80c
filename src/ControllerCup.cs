/*
 * Lets an object be dragged with the mouse and reacts to the trigger it is dropped into:
 * teshupanzi, dogshit or xiaohai001. Dragging runs as a coroutine on mouse press, the trigger
 * callbacks decide the outcome, and isFinish reports that the object's task is done; canDrag gates
 * both dragging and the triggers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ControllerCup : MonoBehaviour {
	/// <summary>
	/// Static, so the dogshit count is shared by every ControllerCup: it reaches 4 once across all
	/// instances, not per instance, and is reset to 0 there.
	/// </summary>
	public static float dogShitIndex = 0;
	public bool canDrag = false;
	public bool isFinish = false;
	public AudioClip clip;
    private Animator anim;
	private AudioSource audioSource;
	private float timer = 0f;
	private bool isOver = false;
	public bool dragcup = false;

    private Vector3 PrePos;

    private void Start()
	{
		if(clip) {
    		audioSource = GetComponent<AudioSource>();
    	}

		 // Home position used to snap back after drags and drops; for the object named hat its y
		 // is forced to 0.36.
		 PrePos =  transform.localPosition;
        StartCoroutine(OnMouseDown());
        if (transform.name == "hat")
        {
             PrePos = new Vector3(PrePos.x, 0.36f, PrePos.z);
        }
    }

    /// <summary>
    /// Unity calls this on a mouse press on the collider and runs it as a coroutine; the call from
    /// Start does nothing unless canDrag is already set. While the button is held, the object
    /// follows the cursor at its original screen depth, keeping the grab offset dis so it does not
    /// jump to the cursor.
    /// </summary>
    IEnumerator OnMouseDown()
    {
        if (canDrag)
        {
            Vector3 screenPos = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 mouseDownPos = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPos.z));
            Vector3 dis = transform.position - mouseDownPos;
            while (Input.GetMouseButton(0))
            {
                transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenPos.z)) + dis;
                yield return new WaitForFixedUpdate();
            }
            if (dragcup == true)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    transform.localPosition = PrePos;
                }
            }

        }
    }

    void OnTriggerEnter(Collider other)
	{
        if (canDrag)
        {
            if (other.name == "teshupanzi")
            {
               if(clip) {
	                audioSource.clip = clip;
	        		audioSource.Play();
	            }
                transform.parent = other.transform;
                // Snaps the object onto the plate at a fixed local pose; isOver makes the next
                // mouse release scatter it there.
                transform.localPosition = new Vector3(-0.300f, 0.2222f, -0.265f);
                transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
                transform.localScale = Vector3.one;
                isOver = true;
            }

            if (other.name == "dogshit")
            {
                if(clip) {
                    audioSource.clip = clip;
                    audioSource.Play();
                }
                dogShitIndex++;

                other.transform.Find("Arrows").gameObject.SetActive(false);
                other.transform.Find("stone").gameObject.SetActive(true);
                other.transform.Find("gas").gameObject.SetActive(false);
                // Disabling this collider keeps the same dogshit object from counting twice.
                other.GetComponent<BoxCollider>().enabled = false;

                transform.localPosition = PrePos;

                // The count rises by exactly 1 per pile, so this float comparison matches on the
                // fourth pile.
                if (dogShitIndex == 4)
                {
                    MonoBehaviour.print("Over");
                    canDrag = false;
                    dragcup = false;
                    isFinish = true;
                    dogShitIndex = 0;
                    transform.localPosition = PrePos;
                    
                }

            }

            if (other.name == "xiaohai001")
            {
                MonoBehaviour.print("脱完拉s");
                dragcup = false;
                canDrag = false;
                isFinish = true;
            }
        }
    }

	void OnMouseUp()
	{
		if(isOver){
   			// After a drop on the plate, release places the object at random on it: x within
   			// ±0.074, y within ±0.088, z fixed at 0.013, then turns dragging off and marks it
   			// finished.
   			transform.localPosition = new Vector3 (Random.Range (-0.074f,0.074f),Random.Range(-0.088f,0.088f),0.013f);
			transform.localRotation = Quaternion.Euler (new Vector3 (0, 0, 0));
            transform.localScale = Vector3.one;

            canDrag = false;
			isFinish = true;
			isOver = false;
		}
		
	}

	void Update()
	{
	}
}
