/*
 * Runs a two-tap day-to-night story for an AR travel scene. Start records each person's local pose
 * and the light color, then Init adds two audio players, starts the background and narration,
 * hides the house people and shows the sea hint after eleven seconds. Tapping Sea while that hint
 * is up brings the house people out and schedules the house hint. Tapping house_16_01 while the
 * house hint is up sends everyone home in two waves, darkens the sky and offers a replay 25
 * seconds later. ResetAll restores the recorded state and restarts the sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

public class TravelAR : ARLogicBase
{
    public GameObject zhishiSea;
    public GameObject zhishiHouse;
    public AudioClip bgClip;
    public AudioClip travel1Clip;
    public AudioClip travel2Clip;
    public AudioClip againClip;
    private AudioSource audTravel;
    private AudioSource audBg;
    public GameObject[] peopleSea;
    public GameObject[] peopleHouse;
    public GameObject house1, house2, house3;
    public GameObject sun, yun, yun1;
    public GameObject NightMask;
    /// <summary>
    /// Sun's starting local position, captured in Init so that PlayAgain can put the sun back after
    /// SunDown moves it down and hides it.
    /// </summary>
    private Vector3 sunPosition;
    public GameObject starts;
    /// <summary>
    /// These four lists match peopleHouse and peopleSea by index and are filled once in Start.
    /// PlayAgain reads them with the same indices, so the arrays must keep their length after
    /// Start.
    /// </summary>
    private List<Vector3> peopleHouseposition;
    private List<Vector3> peopleHouseRoate;
    private List<Vector3> peopleSeaposition;
    private List<Vector3> peopleSeaRoate;
    private Color lightColor;
    private Material maskMaterial;

    void Start ()
    {
        peopleHouseposition = new List<Vector3>();
        peopleHouseRoate = new List<Vector3>();
        peopleSeaRoate = new List<Vector3>();
        peopleSeaposition = new List<Vector3>();
        RecordTransform();
        Init();
    }

    private void Init()
    {
        // Two players are added and then read back in component order, so index 0 becomes the
        // background player and index 1 the narration player. This relies on the object having no
        // AudioSource of its own.
        gameObject.AddComponent<AudioSource>();
        gameObject.AddComponent<AudioSource>();
        AudioSource[] auds = GetComponents<AudioSource>();
        sunPosition = sun.transform.localPosition;
        audBg = auds[0];
        audTravel = auds[1];
        audBg.clip = bgClip;
        audBg.Play();
        audTravel.clip = travel1Clip;
        audTravel.Play();
        zhishiHouse.SetActive(false);
        starts.SetActive(false);
        SeaPeoPleIdle();
        HousePeopleDisappear();
        zhishiSea.SetActive(false);
        // Renderer.material returns this renderer's own material instance, so the tween and
        // SetFloat on maskMaterial change only this mask.
        maskMaterial = NightMask.GetComponent<Renderer>().material;
        StartCoroutine(WaitOverSound(11));
    }

    private void RecordTransform()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouseposition.Add(peopleHouse[i].transform.localPosition);
            peopleHouseRoate.Add(peopleHouse[i].transform.localEulerAngles);
        }
        for (int i = 0; i < peopleSea.Length; i++)
        {
            peopleSeaposition.Add(peopleSea[i].transform.localPosition);
            peopleSeaRoate.Add(peopleSea[i].transform.localEulerAngles);
        }

        // The light is found by its exact name. Its color is stored here so that PlayAgain can
        // restore it after SunDown fades it to black.
        lightColor = GameObject.Find("Directional light").GetComponent<Light>().color;
    }

    private IEnumerator WaitOverSound(float time)
    {
        yield return new WaitForSeconds(time);
        zhishiSea.SetActive(true);
    }

    public override void SetObjFix(bool fix)
    {
        base.SetObjFix(fix);
        // The fix flag is passed on to a MoveModelToCamera on the parent when one exists; without
        // one, only the base behaviour runs.
        MoveModelToCamera moveModelToCamera = transform.parent.GetComponent<MoveModelToCamera>();
        if (moveModelToCamera)
        {
            moveModelToCamera.SetFix(fix);
        }
    }

    /// <summary>
    /// 海边的人都是默认站立的
    /// </summary>
    private void SeaPeoPleIdle()
    {
        for (int i = 0; i < peopleSea.Length; i++)
        {
            Animator ani = peopleSea[i].GetComponent<Animator>();
            ani.Play("idel_01");
        }
    }

    /// <summary>
    /// 房子里的人是默认隐藏的
    /// </summary>
    private void HousePeopleDisappear()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].SetActive(false);
        }
    }

    private void HouPeopleAppear()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].SetActive(true);
        }
    }

    /// <summary>
    /// 房子里的人出来
    /// </summary>
    private void HousePeopleAppear()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].SetActive(true);
            Animator ani = peopleHouse[i].GetComponent<Animator>();
            ani.Play("walk_01");
            peopleHouse[i].gameObject.GetComponent<PeopleMove>().Move();

            // This call sits inside the loop, so one ShowHouseHint coroutine starts for each house
            // person. All of them show the same hint after 11 seconds, and none start if
            // peopleHouse is empty.
            StartCoroutine("ShowHouseHint", 11f);
        }
    }

    IEnumerator ShowHouseHint(float time)
    {
        yield return new WaitForSeconds(time);
        zhishiHouse.SetActive(true);
    }

    /// <summary>
    /// 全部人一起走进屋子
    /// </summary>
    private void AllPeopleMove()
    {
        for (int i = 0; i < peopleHouse.Length; i++)
        {
            Animator ani = peopleHouse[i].GetComponent<Animator>();
            ani.Play("walk_01");
            // The house people get GoHome(true) now, and WaitForWaterMan sends the sea people with
            // GoHome(false) five seconds later.
            peopleHouse[i].gameObject.GetComponent<PeopleMove>().GoHome(true);
        }
        StartCoroutine("WaitForWaterMan");
    }

    /// <summary>
    /// 海边的人走进屋子
    /// </summary>
    private IEnumerator WaitForWaterMan()
    {
        yield return new WaitForSeconds(5);
        for (int j = 0; j < peopleSea.Length; j++)
        {
            Animator ani = peopleSea[j].gameObject.GetComponent<Animator>();
            ani.Play("walk_01");
            peopleSea[j].gameObject.GetComponent<PeopleMove>().GoHome(false);
        }
        // The houses start their animations six seconds after the sea group leaves, which is
        // eleven seconds after the house tap.
        StartCoroutine("PlayHouseAni");
    }

    private void SunDown()
    {
        yun.GetComponent<Renderer>().material.DOColor(new Color(70f/255f, 70f/255f, 70f/255f), "_TintColor", 5);
        yun1.GetComponent<Renderer>().material.DOColor(new Color(70f / 255f, 70f / 255f, 70f / 255f), "_TintColor", 5);

        // The sun sinks to y -2 over five seconds, the stars appear, and then it drops to y -4
        // over two more seconds and is hidden. PlayAgain reactivates it.
        sun.transform.DOLocalMove(new Vector3(13.33f, -2f, 9.44f), 5).OnComplete(delegate()
        {
            starts.SetActive(true);
            sun.transform.DOLocalMove(new Vector3(13.33f, -4f, 9.44f), 2).OnComplete(delegate()
            {
                sun.SetActive(false);
            });
        }
            );

        // The light fades to black over six seconds while the mask's _AlphaScale rises to 0.6;
        // PlayAgain sets both back at once.
        GameObject.Find("Directional light").GetComponent<Light>().DOColor(new Color(0,0,0), 6);
        maskMaterial.DOFloat(0.6f, "_AlphaScale", 6);
    }

    private IEnumerator PlayHouseAni()
    {
        yield return new WaitForSeconds(6);
        house1.GetComponent<Animator>().Play("inflation_01");
        house2.GetComponent<Animator>().Play("inflation_01");
        house3.GetComponent<Animator>().Play("Take 001");
    }

    private IEnumerator WaitPlay(float time)
    {
        yield return new WaitForSeconds(time);
        // The UI is found by its clone name. If it is absent, only againClip plays; ResetAll sends
        // false to the same ReGame message.
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ReGame", true);
        }
        audTravel.clip = againClip;
        audTravel.Play();
    }

    public override void ResetAll()
    {
        GameObject ui = GameObject.Find("UIScreen(Clone)");
        if (ui)
        {
            ui.SendMessage("ReGame", false);
        }
        PlayAgain();
    }

    private void PlayAgain()
    {
        sun.transform.localPosition = sunPosition;
        sun.SetActive(true);

        for (int i = 0; i < peopleHouse.Length; i++)
        {
            peopleHouse[i].transform.localEulerAngles = peopleHouseRoate[i];
            peopleHouse[i].transform.localPosition = peopleHouseposition[i];
        }
        for (int i = 0; i < peopleSea.Length; i++)
        {
            peopleSea[i].transform.localPosition = peopleSeaposition[i];
            peopleSea[i].transform.localEulerAngles = peopleSeaRoate[i];
        }
        // Sets the cloud tint to 128/255 grey, replacing the 70/255 that SunDown tweens it to.
        yun.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(128f/255f, 128f / 255f, 128f/255f));
        yun1.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(128f / 255f, 128f / 255f, 128f / 255f));

        HousePeopleDisappear();
        SeaPeoPleIdle();
        starts.SetActive(false);
        audTravel.clip = travel1Clip;
        audTravel.Play();
        StartCoroutine(WaitOverSound(11));

        GameObject.Find("Directional light").GetComponent<Light>().color = lightColor;
        maskMaterial.SetFloat("_AlphaScale", 0);

        // Jumps each house animator to the state named New State, leaving the inflation clips that
        // PlayHouseAni started.
        house1.GetComponent<Animator>().Play("New State");
        house2.GetComponent<Animator>().Play("New State");
        house3.GetComponent<Animator>().Play("New State");
    }

    void Update ()
	{
	    // GetMouseButtonDown fires once per press. Whether each hint is active serves as the guard
	    // that lets each tap take effect only once per run.
	    if (Input.GetMouseButtonDown(0))
	    {
	        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
	        RaycastHit hit;
	        if (Physics.Raycast(ray, out hit))
	        {
	            if (hit.collider.gameObject.name == "Sea")
	            {
	                if (zhishiSea.activeSelf)
	                {
                        zhishiSea.SetActive(false);
                        HousePeopleAppear();
	                }
	            }

                // The house hint is checked before the hit name, so tapping house_16_01 does
                // nothing until ShowHouseHint has shown it.
                if (zhishiHouse.activeSelf)
                {
                    if (hit.collider.gameObject.name == "house_16_01")
                    {
                        zhishiHouse.SetActive(false);
                        AllPeopleMove();
                        SunDown();
                        audTravel.clip = travel2Clip;
                        audTravel.Play();
                        // WaitPlay fires 25 seconds after this tap, once the walks, sunset and
                        // house animations have had time to finish.
                        StartCoroutine(WaitPlay(25));
                    }
                }
            }
	    }
	}
}
