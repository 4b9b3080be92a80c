/*
 * Runs a tap-to-sort round: after a spoken intro and one guided tap, the player taps scattered
 * items, and each correct one is tweened into a bin over three phases, with audio and a fading
 * right or wrong image as feedback. Update drives it every frame: it routes mouse-down taps to
 * ClickGabage or to the intro tap on garbage7, advances intro steps when the current clip ends,
 * and calls PlayBegin to start phase 1. A correct tap disables the item's collider and calls
 * GabageMove, whose tween callbacks hide the item and call NextDo. NextPhase then asks IsOver
 * whether the phase's items are all hidden; if so, it increments state and calls PlaySound, which
 * re-highlights a bin, re-enables colliders and plays the next prompt. Every step shares the
 * single AudioSource added in Start, so the intro waits on its isPlaying. ResetAll puts the items
 * back at the positions saved by RecordPosition and restarts the intro.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Drives the waste-sorting round in two counters. introStep steps through the intro: 1 waits for the
/// opening clip, 2 waits for the tap on garbage7, 3 plays the second intro clip, 4 starts phase 1.
/// state is the sorting phase: 0 until the intro ends, then 1, 2 and 3 for the three bins, 4 for
/// the closing clip and 5 once the round is over.
/// </summary>
public class DumpAR1 : ARLogicBase {

    /// <summary>
    /// The nine items the player sorts. Each needs a Collider on its own GameObject and a second
    /// child (index 1) used as a tap marker. ClickGabage and Update match taps by comparing names,
    /// so the nine names must differ.
    /// </summary>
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
    /// Prompts that start phases 1, 2 and 3, played by PlayBegin and PlaySound; PlayByself treats
    /// these three clips as the phase prompts.
    /// </summary>
    public AudioClip dumpClip1;
    public AudioClip dumpClip2;
    public AudioClip dumpClip3;
    /// <summary>
    /// Feedback clips: rightClip for a correct tap, wrongClip for a tap on an item of a later
    /// phase, and otherClip for the last item of phase 1 and for garbage5 in phase 2.
    /// </summary>
    public AudioClip rightClip;
    public AudioClip wrongClip;
    public AudioClip otherClip;
    /// <summary>
    /// Narration: dumpAR01 opens the intro in Start and ResetAll, dumpAR02 follows the garbage7
    /// tap, and dumpAR03 closes the round in PlaySound state 4.
    /// </summary>
    public AudioClip dumpAR01;
    public AudioClip dumpAR02;
    public AudioClip dumpAR03;
    /// <summary>
    /// PlayBegin plays clickClip once the opening clip ends; WaitPlay plays againPlay seven seconds
    /// after the closing clip starts.
    /// </summary>
    public AudioClip clickClip;
    public AudioClip againPlay;

    public Material bright;
    public Material dim;
	/// <summary>
	/// Bin renderers whose material float _Outline is 0.15 on the highlighted bin and 0 on the
	/// others: garbagecan1 during the intro and phase 1, garbagecan2 in phase 2, and garbagecan3 in
	/// phase 3.
	/// </summary>
	public GameObject garbagecan1;
    public GameObject garbagecan2;
    public GameObject garbagecan3;

    public GameObject instruction;

	/// <summary>
	/// Created in Start and used for every clip, so starting any clip cuts off the one before.
	/// </summary>
	private AudioSource dumpAudioSource;
    /// <summary>
    /// Static, so all instances share the last pair that CreateImage made. Their alpha stays 0
    /// between flashes.
    /// </summary>
    public static Image isRight;
    public static Image isWrong;

    [HideInInspector]
    public GameObject imageRight;
    [HideInInspector]
    public GameObject imageLeft;

    /// <summary>
    /// Saved once in Start by RecordPosition and written back by RePosition on reset, because
    /// GabageMove tweens the items away.
    /// </summary>
    private Vector3 garbage1Position;
    private Vector3 garbage2Position;
    private Vector3 garbage3Position;
    private Vector3 garbage4Position;
    private Vector3 garbage5Position;
    private Vector3 garbage6Position;
    private Vector3 garbage7Position;
    private Vector3 garbage8Position;
    private Vector3 garbage9Position;

    void Start()
    {


        // Must run before any tween moves the items, so the saved positions are the starting ones.
        RecordPosition();

        // The items IsOver checks for phase 1. garbage7 is in the list even though it is tapped in
        // the intro; it is already hidden by then, so it does not hold phase 1 open.
        recGarbage.Add(garbage6);
        recGarbage.Add(garbage2);
        recGarbage.Add(garbage3);
        recGarbage.Add(garbage4);
        recGarbage.Add(garbage7);
        recGarbage.Add(garbage8);

        this.gameObject.AddComponent<AudioSource>();
        dumpAudioSource = GetComponent<AudioSource>();
        dumpAudioSource.playOnAwake = false;
				dumpAudioSource.clip = dumpAR01;
				dumpAudioSource.Play();
        // Moves introStep from 0 to 1. PlayBegin then waits for this opening clip to finish before
        // continuing the intro.
        introStep++;

        // Hides every tap marker. FirstClick later shows garbage7's marker, and the garbage7 tap
        // in Update shows the other eight.
        garbage1.transform.GetChild(1).gameObject.SetActive(false);
        garbage2.transform.GetChild(1).gameObject.SetActive(false);
        garbage3.transform.GetChild(1).gameObject.SetActive(false);
        garbage4.transform.GetChild(1).gameObject.SetActive(false);
        garbage5.transform.GetChild(1).gameObject.SetActive(false);
        garbage6.transform.GetChild(1).gameObject.SetActive(false);
        garbage7.transform.GetChild(1).gameObject.SetActive(false);
        garbage8.transform.GetChild(1).gameObject.SetActive(false);
        garbage9.transform.GetChild(1).gameObject.SetActive(false);

        // The feedback images must exist before any tap, because every feedback path writes
        // isRight or isWrong.
        CreateImage();



    }
    void RecordPosition()
    {
        garbage1Position = garbage1.transform.localPosition;
        garbage2Position = garbage2.transform.localPosition;
        garbage3Position = garbage3.transform.localPosition;
        garbage4Position = garbage4.transform.localPosition;
        garbage5Position = garbage5.transform.localPosition;
        garbage6Position = garbage6.transform.localPosition;
        garbage7Position = garbage7.transform.localPosition;
        garbage8Position = garbage8.transform.localPosition;
        garbage9Position = garbage9.transform.localPosition;

    }
    /// <summary>
    /// Undoes what a round did to the items. DORewind rewinds the DOTween tweens on each transform,
    /// then each item is shown again, its collider is re-enabled and its saved local position is
    /// written back.
    /// </summary>
    void RePosition()
    {
        garbage1.transform.DORewind();
        garbage2.transform.DORewind();
        garbage3.transform.DORewind();
        garbage4.transform.DORewind();
        garbage5.transform.DORewind();
        garbage6.transform.DORewind();
        garbage7.transform.DORewind();
        garbage8.transform.DORewind();
        garbage9.transform.DORewind();
        garbage1.SetActive(true);
        garbage2.SetActive(true);
        garbage3.SetActive(true);
        garbage4.SetActive(true);
        garbage5.SetActive(true);
        garbage6.SetActive(true);
        garbage7.SetActive(true);
        garbage8.SetActive(true);
        garbage9.SetActive(true);
        garbage1.GetComponent<Collider>().enabled = true;
        garbage2.GetComponent<Collider>().enabled = true;
        garbage3.GetComponent<Collider>().enabled = true;
        garbage4.GetComponent<Collider>().enabled = true;
        garbage5.GetComponent<Collider>().enabled = true;
        garbage6.GetComponent<Collider>().enabled = true;
        garbage7.GetComponent<Collider>().enabled = true;
        garbage8.GetComponent<Collider>().enabled = true;
        garbage9.GetComponent<Collider>().enabled = true;

        garbage1.transform.localPosition = garbage1Position;
        garbage2.transform.localPosition = garbage2Position;
        garbage3.transform.localPosition = garbage3Position;
        garbage4.transform.localPosition = garbage4Position;
        garbage5.transform.localPosition = garbage5Position;
        garbage6.transform.localPosition = garbage6Position;
        garbage7.transform.localPosition = garbage7Position;
        garbage8.transform.localPosition = garbage8Position;
        garbage9.transform.localPosition = garbage9Position;
    }

    //设置目标是否固定
    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // Passes the fix flag to MoveModelToCamera on the parent when the parent has one;
        // otherwise only the base handling applies.
        MoveModelToCamera m = transform.parent.GetComponent<MoveModelToCamera>();
        if (m)
        {
            m.SetFix(fix);
        }
    }



    /// <summary>
    /// Restarts the round from the start of the intro. introStep ends up at 1, as it does after Start,
    /// so PlayBegin again waits for the opening clip. state goes back to 0, so ClickGabage ignores
    /// taps until the intro is done.
    /// </summary>
    public override void ResetAll()
    {
        // Cancels a pending NextPhase wait or WaitPlay delay, so neither can advance the round or
        // play audio after the reset.
        StopAllCoroutines();
        RePosition();
        dumpAudioSource.clip = dumpAR01;
        dumpAudioSource.Play();


        introStep = 0;
        introStep++;
        state = 0;

        // Clears the per-phase counters, so the first four phase-1 taps and both phase-3 taps get
        // rightClip again. Also restarts the tick count kept in Update.
        time = 0;
        time1 = 0;
        timer = 0f;
        times = 0;
        // Finds the screen UI object by its clone name and sends it ReGame false; WaitPlay sends
        // ReGame true when a round ends. Nothing is sent if the object is absent.
        GameObject c = GameObject.Find("UIScreen(Clone)");
        if (c)
        {
            c.SendMessage("ReGame", false);

        }

    }

    /// <summary>
    /// Instantiates the two feedback images from Resources prefabs under the object named Canvas:
    /// dumpImageRight at local y -700 and dumpImageLeft at y 725, both at scale 2. Each alpha is
    /// set to 0, and taps later flash them with a DOColor From tween.
    /// </summary>
    void CreateImage()
    {

        GameObject goRight = Resources.Load("dumpImageRight") as GameObject;
        imageRight = GameObject.Instantiate(goRight);
        imageRight.name = "dumpImageRight";
        imageRight.transform.SetParent(GameObject.Find("Canvas").transform);
        imageRight.transform.localPosition = new Vector3(0, -700, 0);
        imageRight.transform.localScale = new Vector3(2, 2, 2);

        isRight = imageRight.GetComponent<Image>();
        isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);


        GameObject goLeft = Resources.Load("dumpImageLeft") as GameObject;
        imageLeft = GameObject.Instantiate(goLeft);
        imageLeft.name = "dumpImageLeft";
        imageLeft.transform.SetParent(GameObject.Find("Canvas").transform);
        imageLeft.transform.localPosition = new Vector3(0, 725, 0);
        imageLeft.transform.localScale = new Vector3(2, 2, 2);

        isWrong = imageLeft.GetComponent<Image>();
        isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);

    }

    private bool firthclick = false;

    /// <summary>
    /// Filled in Start with the six items that IsOver checks for phase 1.
    /// </summary>
    List<GameObject> recGarbage = new List<GameObject>();
    /// <summary>
    /// time counts rightClip plays in phase 3 and time1 counts them in phase 1; ResetAll sets both
    /// to 0.
    /// </summary>
    public int time = 0;
    public int time1 = 0;

    /// <summary>
    /// ClickGabage, IsOver, NextPhase and PlaySound read state. It is changed only by NextPhase,
    /// PlaySound, PlayBegin and ResetAll.
    /// </summary>
    [HideInInspector]
    int state = 0;
    /// <summary>
    /// Only Start, Update, PlayBegin and ResetAll change introStep, and each clip-waiting step
    /// checks it together with dumpAudioSource.isPlaying.
    /// </summary>
    [HideInInspector]
    int	introStep = 0;

    /// <summary>
    /// Drive the 6-second tick at the end of Update; FirstClick and ResetAll set times back to 0.
    /// </summary>
    private float timer = 0f;
    private int times = 0;

    /// <summary>
    /// Reports whether a phase has no items left. Phase 1 needs all six recGarbage items hidden,
    /// phase 2 needs garbage5 hidden, and phase 3 needs both garbage1 and garbage9 hidden. Any
    /// other value, such as 0 in the intro or 4 at the end, falls through to true, so a NextDo call
    /// there would advance state. Example: once four phase-1 items are hidden and garbage8 is still
    /// active, it returns false until garbage8's tween ends.
    /// </summary>
    private bool IsOver(int state)
    {
        if (state == 1)
        {
            foreach (GameObject obj in recGarbage)
            {
                if (obj.activeSelf)
                {
                    return false;
                }
            }

        }

        else if (state == 2)
        {
            if (garbage5.activeSelf)
            {
                return false;
            }
            else
            {
                // Once garbage5 is gone, the highlight moves to garbagecan2, the same outline
                // NextPhase sets.
                garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
                garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
                garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0.15f);

            }
        }

        else if (state == 3)
        {
            // Phase 3 ends only when both of its items are hidden, whichever was tapped first.
            if (garbage1.activeSelf || garbage9.activeSelf)
            {
                return false;
            }
        }


        return true;
    }

	/// <summary>
	/// Called from the final tween callback in GabageMove. It starts NextPhase by name, so
	/// StopAllCoroutines in ResetAll can cancel it.
	/// </summary>
	void NextDo()
    {

        StartCoroutine("NextPhase");

    }
    /// <summary>
    /// Does nothing until IsOver reports the phase empty, so only the last item's callback advances
    /// the round. Before PlaySound runs for new phases 2 and 3 it waits 4 seconds. Taps do nothing
    /// in that wait: the fifth phase-1 tap and garbage5's first tween leg have already disabled the
    /// colliders the next phase needs, and PlaySound re-enables them.
    /// </summary>
    private IEnumerator NextPhase()
    {
        
        if (IsOver(state))
        {
						// The garbagecan2 highlight serves phase 2; when the new state is 3 or 4,
						// PlaySound overwrites these outlines.
						garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
						garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0.15f);
						garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
            state++;

            if (state == 2)
            {
                // State 4 gets no wait, so the closing clip starts as soon as phase 3 empties.
                yield return new WaitForSeconds(4);
            }

            if (state == 3)
            {
                yield return new WaitForSeconds(4);
            }

            PlaySound();

        }

    }

    /// <summary>
    /// Handles taps while state is 1 to 3; in the intro (0) and after the round (5) no branch
    /// matches. The hit collider's name picks the case: an item of the current phase is accepted,
    /// moved and flashed right; an item of a later phase plays wrongClip and flashes wrong; any
    /// other hit is ignored.
    /// </summary>
    void ClickGabage()
    {

        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

        RaycastHit hit;

        if (Physics.Raycast(ray, out hit))
        {

            if (state == 1)
            {
                if (hit.collider.name == garbage6.name || hit.collider.name == garbage2.name ||
                   hit.collider.name == garbage3.name || hit.collider.name == garbage4.name ||
                   hit.collider.name == garbage8.name)
                {

                    // Disabled first, so tapping the item again while it flies cannot move it
                    // twice or replay audio.
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;

                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);

                    // From() runs the tween from alpha 0.8 back to the alpha just set, 0, so the
                    // image fades out over 3 seconds.
                    isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();

                    GabageMove(hit.collider.name);
                    hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);

                    // Phase 1 has five tappable items, so time1 values 0 to 3 give the first four
                    // taps rightClip and the fifth gets otherClip. The fifth tap also disables
                    // garbage1, garbage5 and garbage9 until PlaySound state 2 turns them back on.
                    if (time1 < 4)
                    {
                        dumpAudioSource.clip = rightClip;
                        dumpAudioSource.Play();
                        time1++;
                    }

                    else
                    {
                        garbage1.GetComponent<Collider>().enabled = false;
                        garbage5.GetComponent<Collider>().enabled = false;
                        garbage9.GetComponent<Collider>().enabled = false;
                        dumpAudioSource.clip = otherClip;
                        dumpAudioSource.Play();

                    }

                }

                else if (hit.collider.name == garbage1.name || hit.collider.name == garbage9.name ||
		                         hit.collider.name == garbage5.name)
                {
                    // Later-phase items are neither disabled nor moved, so each further tap on
                    // them replays wrongClip.
                    dumpAudioSource.clip = wrongClip;
                    dumpAudioSource.Play();

                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.DOColor(new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0.8f), 3).From();
                }
            }


            else if (state == 2)
            {
                // garbage5 is the only item in phase 2. GabageMove turns off the colliders of
                // garbage1 and garbage9 after garbage5's first leg, so wrong taps can happen only
                // during that first second.
                if (hit.collider.name == garbage5.name)
                {
                    hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    dumpAudioSource.clip = otherClip;
                    dumpAudioSource.Play();

                    GabageMove(hit.collider.name);


                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);

                    isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();
                }

                else if (hit.collider.name == garbage1.name || hit.collider.name == garbage9.name)
                {
                    dumpAudioSource.clip = wrongClip;
                    dumpAudioSource.Play();
                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.DOColor(new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0.8f), 3).From();

                }

            }

            else if (state == 3)
            {
                // Both items get rightClip, as time goes from 0 to 2. Every other item is already
                // hidden, so this phase has no wrong case.
                if (hit.collider.name == garbage1.name || hit.collider.name == garbage9.name)
                {
                    hit.collider.gameObject.GetComponent<Collider>().enabled = false;
                    hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);

                    isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                    isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);

                    isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();

                    GabageMove(hit.collider.name);

                    if (time == 0 || time == 1)
                    {
                        dumpAudioSource.clip = rightClip;
                        dumpAudioSource.Play();

                        time++;
                    }



                }
            }
        }

    }

    /// <summary>
    /// Throws the named item in two 1-second DOTween legs, up to a high point and then down to its
    /// bin, hides it and, except for garbage7, calls NextDo. The end points group the phases: items
    /// 2, 3, 4, 6, 7 and 8 land at (-3, 4.1, 2.6), garbage5 at (3, 4, 3), and garbage1 and garbage9
    /// at (0.2, 4.3, 2). A name matching no item does nothing.
    /// </summary>
    public void GabageMove(string name)
    {
        if (name == garbage9.name)
        {
            garbage9.transform.DOLocalMove(new Vector3(-1, 6, 0), 1).OnComplete(() =>
            {
                garbage9.transform.DOLocalMove(new Vector3(0.2f, 4.3f, 2), 1).OnComplete(() =>
                {
                    garbage9.SetActive(false);
                    NextDo();

                });

            });
        }

        if (name == garbage8.name)
        {
            garbage8.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() =>
            {
                garbage8.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() =>
                {
                    garbage8.SetActive(false);
                    NextDo();

                });

            });
        }
        // garbage7 moves during the intro, while state is 0 and IsOver would return true. Its
        // callback calls no NextDo, so state stays 0 until PlayBegin sets it to 1.
        if (name == garbage7.name)
        {
            garbage7.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() =>
            {
                garbage7.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() =>
                {
                    garbage7.SetActive(false);

                });

            });
        }
        if (name == garbage6.name)
        {
            garbage6.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() =>
            {
                garbage6.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() =>
                {
                    garbage6.SetActive(false);
                    NextDo();

                });

            });
        }

        if (name == garbage5.name)
        {
            garbage5.transform.DOLocalMove(new Vector3(3.25f, 6, -0.4f), 1).OnComplete(() =>
            {
                // Turns off the phase-3 items once garbage5 is on its way, so they cannot be
                // tapped while state is still 2; PlaySound state 3 turns them back on.
                garbage1.GetComponent<Collider>().enabled = false;
                garbage9.GetComponent<Collider>().enabled = false;
                garbage5.transform.DOLocalMove(new Vector3(3f, 4f, 3), 1).OnComplete(() =>
                {
                    garbage5.SetActive(false);
                    NextDo();

                });

            });
        }

        if (name == garbage4.name)
        {
            garbage4.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() =>
            {
                garbage4.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() =>
                {
                    garbage4.SetActive(false);
                    NextDo();

                });

            });

        }

        if (name == garbage3.name)
        {
            garbage3.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() =>
            {
                garbage3.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() =>
                {
                    garbage3.SetActive(false);
                    NextDo();

                });

            });

        }

        if (name == garbage2.name)
        {
            garbage2.transform.DOLocalMove(new Vector3(0, 6, -0.7f), 1).OnComplete(() =>
            {
                garbage2.transform.DOLocalMove(new Vector3(-3f, 4.1f, 2.6f), 1).OnComplete(() =>
                {
                    garbage2.SetActive(false);
                    NextDo();

                });

            });

        }

        if (name == garbage1.name)
        {
            garbage1.transform.DOLocalMove(new Vector3(-1, 6, 0), 1).OnComplete(() =>
            {
                garbage1.transform.DOLocalMove(new Vector3(0.2f, 4.3f, 2), 1).OnComplete(() =>
                {
                    garbage1.SetActive(false);
                    NextDo();


                });

            });

        }


    }

    /// <summary>
    /// Starts the phase that NextPhase has just moved to. State 2 re-enables garbage1, garbage5 and
    /// garbage9 and plays dumpClip2. State 3 highlights garbagecan3, plays dumpClip3 and re-enables
    /// garbage1 and garbage9. State 4 clears all highlights, plays dumpAR03, schedules WaitPlay for
    /// 7 seconds later and moves state to 5, so no further phase starts.
    /// </summary>
    private void PlaySound()
    {

        if (state == 1)
        {
            dumpAudioSource.clip = dumpClip1;
            dumpAudioSource.Play();

        }

        if (state == 2)
        {

            garbage1.GetComponent<Collider>().enabled = true;
            garbage5.GetComponent<Collider>().enabled = true;
            garbage9.GetComponent<Collider>().enabled = true;
            dumpAudioSource.clip = dumpClip2;
            dumpAudioSource.Play();
        }

        if (state == 3)
        {
            garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0.15f);
			garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0f);
			garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0f);
            dumpAudioSource.clip = dumpClip3;
            dumpAudioSource.Play();
            garbage1.GetComponent<Collider>().enabled = true;
            garbage9.GetComponent<Collider>().enabled = true;

        }

        if (state == 4)
        {
            garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
			garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
			garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0);
            dumpAudioSource.playOnAwake = false;
            dumpAudioSource.clip = dumpAR03;
            dumpAudioSource.Play();
            // Started by name with one argument, so ResetAll's StopAllCoroutines also cancels it.
            StartCoroutine("WaitPlay",7.0f);
            state++;
        }
    }

    /// <summary>
    /// After the delay, sends ReGame true to the screen UI object if it exists, then plays
    /// againPlay. Inside this method the parameter hides the time field.
    /// </summary>
    private IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        GameObject c = GameObject.Find("UIScreen(Clone)");
        if (c)
        {
            c.SendMessage("ReGame", true);

        }

        dumpAudioSource.clip = againPlay;
        dumpAudioSource.Play();

    }

    /// <summary>
    /// Called every frame from Update to run two clip-gated intro steps. At introStep 1, once the
    /// opening clip ends, it plays clickClip, calls FirstClick and moves to 2, where Update waits
    /// for the garbage7 tap. At introStep 4, once dumpAR02 ends, it plays dumpClip1 and sets state
    /// to 1, which lets ClickGabage accept phase-1 taps.
    /// </summary>
    public void PlayBegin()
    {
        if (!dumpAudioSource.isPlaying && introStep == 1)
        {
	            dumpAudioSource.clip = clickClip;
	            dumpAudioSource.Play();
	            FirstClick();

	            introStep++;
        }

        if ( introStep == 4 && !dumpAudioSource.isPlaying)
        {

            dumpAudioSource.clip = dumpClip1;
            dumpAudioSource.Play();

            introStep++;
            state = 1;

        }

    }

    public void FirstClick()
    {
        times = 0;
        garbagecan1.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0.15f);
		garbagecan3.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0f);
		garbagecan2.GetComponent<MeshRenderer>().material.SetFloat("_Outline",0f);
        // Shows the marker on the one item the intro asks for; the other markers stay hidden until
        // that tap.
        garbage7.transform.GetChild(1).gameObject.SetActive(true);

    }

    /// <summary>
    /// Keeps playOnAwake true only while the current clip is one of the three phase prompts. With
    /// playOnAwake set, Unity starts the clip when the AudioSource is next enabled, so a prompt
    /// would play again if this object were disabled and re-enabled.
    /// </summary>
    public void PlayByself(){
				if (dumpAudioSource.clip == dumpClip1 || dumpAudioSource.clip == dumpClip2 || dumpAudioSource.clip == dumpClip3) {
					dumpAudioSource.playOnAwake = true;
				}else{
					dumpAudioSource.playOnAwake = false;
				}
    }

		/// <summary>
		/// Each frame, routes a mouse-down to ClickGabage and, at introStep 2, checks for the
		/// garbage7 tap. Then it moves introStep from 3 to 4 once the right clip ends, runs
		/// PlayBegin and PlayByself, and counts 6-second ticks.
		/// </summary>
		void Update ()   {

      
			if (Input.GetMouseButtonDown (0)) {
         
				// Runs on every press; while state is 0 it matches nothing, so intro taps fall
				// through to the check below.
				ClickGabage ();

                if (introStep == 2)
                {

                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                    RaycastHit hit;

                    if (Physics.Raycast(ray, out hit))
                    {

                        // Only garbage7 advances the intro; taps on any other item at this step
                        // are ignored.
                        if (hit.collider.gameObject.name == garbage7.name)
                        {

                           
                            isRight.color = new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0);
                            isWrong.color = new Color(isWrong.color.r, isWrong.color.g, isWrong.color.b, 0);

                            isRight.DOColor(new Color(isRight.color.r, isRight.color.g, isRight.color.b, 0.8f), 3).From();

                            dumpAudioSource.clip = rightClip;
                            dumpAudioSource.Play();
                            hit.collider.gameObject.transform.GetChild(1).gameObject.SetActive(false);

                            // Sends garbage7 to the phase-1 bin and shows the markers of the eight
                            // remaining items.
                            GabageMove(hit.collider.name);
                            garbage1.transform.GetChild(1).gameObject.SetActive(true);
                            garbage2.transform.GetChild(1).gameObject.SetActive(true);
                            garbage3.transform.GetChild(1).gameObject.SetActive(true);
                            garbage4.transform.GetChild(1).gameObject.SetActive(true);
                            garbage5.transform.GetChild(1).gameObject.SetActive(true);
                            garbage6.transform.GetChild(1).gameObject.SetActive(true);
                            garbage8.transform.GetChild(1).gameObject.SetActive(true);
                            garbage9.transform.GetChild(1).gameObject.SetActive(true);

                            // Moves introStep to 3; the block below then waits for the right clip
                            // before playing dumpAR02.
                            introStep++;
                        }
                   	 }
         		}
			}

        // Plays dumpAR02 only after the rightClip from the garbage7 tap ends, then moves to
        // introStep 4 for PlayBegin.
        if (introStep == 3 && !dumpAudioSource.isPlaying)
        {
            dumpAudioSource.clip = dumpAR02;
            dumpAudioSource.Play();
            introStep++;

        }

        PlayBegin();
			PlayByself ();
        timer += Time.deltaTime;
        // Every 6 seconds, times goes up by one, reaching at most 10 about 60 seconds after its
        // last reset. Once times is 10, timer is no longer reset and keeps growing.
        if (timer >= 6 && times < 10)
        {
            timer = 0;
            times++;
        }
		}



}
