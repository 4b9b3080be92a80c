/*
 * Plays voice clips through the AudioSource components found on this object at Start, each
 * addressed by its index. In NotPiddle, channel 0 carries step speech and channel 1 a looping
 * clip, so one can be checked or stopped without touching the other.
 */
using UnityEngine;

public class VoiceManager : MonoBehaviour {
	AudioSource[] arrAllAudioSource;
	// Use this for initialization
	void Start () {
		arrAllAudioSource = this.gameObject.GetComponents<AudioSource> ();
	}
	//播放语音
	public void Play(string str,int index,bool loop=false){
		// Loads by Resources path on every call. A missing asset yields null, which PlayAudioClip
		// ignores.
		AudioClip clip=(AudioClip)Resources.Load(str,typeof(AudioClip)); 
		PlayAudioClip(clip,index,loop);
	}
	public void Stop(int index){
		AudioSource source = arrAllAudioSource [index];
		if (source)
			source.Stop ();
	}
	public void StopAll(){
		for (int i = 0; i < arrAllAudioSource.Length; i++) {
			AudioSource source = arrAllAudioSource [i];
			if (source)
				source.Stop ();		
		}
	}
	//判断是否在播放
	public bool IsPlaying(){
		for (int i = 0; i < arrAllAudioSource.Length; i++) {
			AudioSource source = arrAllAudioSource [i];
			if (source) {
				if (source.isPlaying)
					return true;
			}
		}
		return false;
	}

	public bool IsPlaying(int index){
		AudioSource source = arrAllAudioSource [index];
			if (source) {
				if (source.isPlaying)
					return true;
			}
		return false;
	}
	//播放指定index的播放器
	public void PlayAudioClip(AudioClip clip,int index=0,bool loop=false) {
		if (clip == null)
			return;
		// Before Start has run the array is null, and the call does nothing.
		if (arrAllAudioSource == null)
			return;
		// An index beyond the sources found at Start throws. A destroyed source is replaced by a
		// newly added one for this call only, since the array is not updated.
		AudioSource source=arrAllAudioSource[index];
		if(source==null)
		source = this.gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = loop;
		// Linear rolloff between 1 and 50 units.
		source.minDistance = 1;
		source.maxDistance = 50;
		source.rolloffMode = AudioRolloffMode.Linear ;
		source.transform.position = this.transform.position;
		source.Play();
	}
}
