/*
 * Plays the scripted sequence that follows a tap: ShowAnimation1 starts ShowAnimation2, which
 * starts ShowAnimation3, which invokes EndGame, taking about 11, 8 and 8.5 seconds plus a final
 * 5-second delay. Each step sets the shared state field that Update reads to keep clips looping.
 * ResetAll restores the props and restarts the intro. Skill and EndGame cancel pending invokes to
 * cut a phase short.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public partial class LoneWolfAR:ARLogicBase
{

	private IEnumerator ShowAnimation1()
	{
		yield return new WaitForSeconds(1f);
		Click.SetActive (false);
		yield return new WaitForSeconds(1f);
		AnimationReset ("fk12_eat02", 3f);
		Rain.SetActive (true);
		GetComponent<Animation> ().Play ("fk12_eat02");
		FixdedPosition.transform.localPosition = new Vector3 (0, 1.18f, -4.45f);
		script.PlayAudioClip (playVoice [5], 0, false);
		tudi.SetActive (true);
		// Setting active before state 4 lets Update keep this clip looping on yu until the nested
		// callback switches active to Take 001.
		active = "fk12_zhengzha";
		state = 4;
		shui.transform.localScale = Vector3.zero;
		shui.transform.localPosition = Vector3.zero;
		tudi.transform.localScale = new Vector3 (1, 0.1f, 1);
		// The callbacks are chained: after the 1 s scale-up, shui grows for 2 s, so Take 001 takes
		// over about 3 s after this line.
		tudi.transform.DOScaleY (1, 1).SetEase (Ease.OutBack).OnComplete(delegate 
		{
			yu.GetComponent<Animation> ().Play ("fk12_zhengzha");
			shui.transform.DOScale (new Vector3 (1, 1, 1), 2f).OnComplete(delegate 
			{
				shui.transform.DOLocalMoveZ(0.2f,2);
				active = "Take 001";
				yu.GetComponent<Animation> ().Play ("Take 001");

			});
		});
      
		yield return new WaitForSeconds (9f);
            
		// State -1 matches no case in Update, so yu's clip is no longer restarted when it ends.
		state = -1;
		tudi.transform.DOScale (Vector3.zero, 2).SetEase (Ease.OutBack).OnComplete (delegate 
		{
			tudi.SetActive (false);                
		});
		StartCoroutine ("ShowAnimation2");
	}

	private IEnumerator ShowAnimation2()
	{
		yield return new WaitForSeconds (1f);
		AnimationReset ("fk12_eat02", 3f);
		GetComponent<Animation>().Play("fk12_eat02");
		script.PlayAudioClip (playVoice [6], 0, false);
		FixdedPosition.transform.localPosition = CameraPos;
		yield return new WaitForSeconds (3f);
		tree.SetActive (true);
		PlayParticle (yantree);
		tree.transform.localPosition = new Vector3 (-0.383f, -4.255f, 0.992f);
		tree.transform.localScale = new Vector3 (0.15344f, 0.15344f, 0.15344f);
		tree.transform.DOLocalMoveY (-6.563f, 3);
        tree.transform.DOScale(new Vector3(0.2366695f, 0.2366695f, 0.2366695f), 3);
		// The 4 s wait outlasts the 3 s tweens, so the tree has finished moving and growing before
		// it is hidden.
		yield return new WaitForSeconds (4f);
		tree.SetActive (false);
		PlayParticle (yantree);
		StartCoroutine ("ShowAnimation3");
	}

	private IEnumerator ShowAnimation3()
	{
		yield return new WaitForSeconds (1f);
		AnimationReset ("fk12_eat02", 3f);
		GetComponent<Animation>().Play("fk12_eat02");
		script.PlayAudioClip (playVoice [7], 0, false);

		yield return new WaitForSeconds (3f);
		Pen.SetActive (true);
		wuzi.SetActive (true);
		wuzi.transform.localPosition = new Vector3 (0, -0.8f, 0);
		wuzi.transform.localScale = new Vector3 (1, 0.1f, 1);
		wuzi.transform.DOLocalMoveY (0f, 1).SetEase (Ease.OutBack);
		wuzi.transform.DOScaleY (1, 1).SetEase (Ease.OutBack).OnComplete(delegate
		{
			// State 5 is set only when the pop-in finishes, and from then on Update loops
			// fk12_fachou.
			state = 5;
			GetComponent<Animation>().Play("fk12_fachou");
		});
        
		yield return new WaitForSeconds (4.5f);
		Invoke ("EndGame", 5);
	}

	/// <summary>
	/// 重置动画初始状态
	/// </summary>
	private void AnimationReset(string name, float time)
	{
		// Enabling the state just for Sample poses the model at the given time in seconds, and
		// disabling it again keeps the state from advancing.
		GetComponent<Animation> () [name].time = time;
		GetComponent<Animation> () [name].enabled = true;
		GetComponent<Animation> ().Sample ();
		GetComponent<Animation> () [name].enabled = false;
	}

	private void EndGame()
	{
		CancelInvoke ();
		StopAllCoroutines ();
		script.PlayAudioClip (playVoice [9], 0, false);
		GameObject UI = GameObject.Find ("UIScreen(Clone)");
		if (UI) 
		{
			UI.SendMessage ("ReGame", true);
		}
	}

    public override void Skill()
    {
        // Calling CancelInvoke after EndRecord drops the NoVoice, TimeDown and EndRecord calls
        // that StartRecord scheduled, so EndRecord does not run a second time later.
        EndRecord();
        CancelInvoke();
    }

    public override void ResetAll()
    {
		GameObject UI = GameObject.Find ("UIScreen(Clone)");
		if (UI) 
		{
			UI.SendMessage ("ReGame", false);
		}
		huatong.SetActive (false);
		Pen.SetActive (false);
		foreach(GameObject obj in food)
        {
			obj.SetActive(true);
        }
        tudi.SetActive (false);
		Rain.SetActive (false);
		wuzi.SetActive (false);
        tree.SetActive(false);
        yantree.SetActive(false);
        yan.SetActive(false);
		// CameraPos is read again here, so a reset while StartRecord has the anchor at (0, 1,
		// -1.2) keeps that spot as the new home position.
		CameraPos = FixdedPosition.transform.localPosition;
		state = 0;
		canClick = false;
        GetComponent<Animation>().Play("fk12_eat01");
		script.PlayAudioClip (playVoice [12], 0, false);
		Invoke ("Question", 5f);
		IsRecive = false;
    }
}
