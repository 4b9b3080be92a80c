using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The tap-through cards without a movie: each runs its shortest story from the scan to the
/// play-again prompt, as the child taps the rings' targets and the speech clips end.
/// </summary>
public class TapCardTestsA
{
	AppUI ui = HostScene.Build();
	AudioSource voice = GameObject.Find("ARVoice").GetComponents<AudioSource>()[0];
	AudioSource loop = GameObject.Find("ARVoice").GetComponents<AudioSource>()[1];
	List<string> heard = new List<string>();

	// Runs frames until the condition holds, noting each clip heard on the speech channel.
	void Wait(Func<bool> condition, float maxSeconds = 30)
	{
		Assert.True(CardKit.RunUntil(() => { Hear(); return condition(); }, maxSeconds));
	}

	void Hear()
	{
		if (voice.isPlaying && (heard.Count == 0 || heard[heard.Count - 1] != voice.clip.name))
			heard.Add(voice.clip.name);
	}

	void Tap(GameObject go)
	{
		HostScene.Tap(go);
		Hear();
	}

	bool Ended { get { return ui.messages.Contains("ReGame(true)"); } }

	// Ends the story with the last step and checks the prompt came only then, with the closing
	// clip on the speech channel and the background loop stopped.
	void End(Action lastStep, params string[] clips)
	{
		Assert.False(Ended);
		lastStep();
		Wait(() => Ended);
		Hear();
		Assert.Equal(clips, heard);
		Assert.False(loop.isPlaying);
	}

	[Fact]
	public void CupFillsTheCupAndTintsItWithThreeFruits()
	{
		GameObject card = HostScene.Card("Cup");
		Transform t = card.transform;
		HostScene.Child(t, "color mesh/juanjuanyang_01").AddComponent<Animator>();
		GameObject sheep = HostScene.Tappable(t, "color mesh/juanjuanyang_01/juanjuanyang", new Vector3(-4, 0, 0));
		GameObject desk = HostScene.Tappable(t, "mesh/ar01_zhuozi", new Vector3(-2, 0, 0));
		GameObject kettle = HostScene.Tappable(t, "color mesh/ar01_beizi", Vector3.zero);
		kettle.AddComponent<Animator>();
		HostScene.Child(kettle.transform, "gas");
		HostScene.Child(kettle.transform, "water").AddComponent<ParticleSystem>();
		GameObject cup = HostScene.Tappable(t, "mesh/ar01_cup", new Vector3(2, 0, 0));
		cup.AddComponent<MeshRenderer>();
		foreach (string fruit in new[] { "grape", "cantaloup", "orange" })
			HostScene.Child(t, "mesh/" + fruit);
		Cup story = CardKit.Fill(card.AddComponent<Cup>(), 7);
		card.SetActive(true);

		Tap(sheep);
		Wait(() => story.rings[1].activeSelf);
		Tap(desk);
		Wait(() => story.rings[3].activeSelf);
		Tap(kettle);
		Wait(() => story.rings[2].activeSelf);
		Assert.True(kettle.transform.Find("water").GetComponent<ParticleSystem>().isPlaying);
		Tap(cup);
		Wait(() => story.rings[2].activeSelf);
		Tap(cup);
		Tap(cup);
		End(() => Tap(cup), "clips0", "clips1", "clips2", "clips3", "clips5");
		Assert.True(story.cloud.activeSelf);
		Assert.NotEqual(Color.white, cup.GetComponent<Renderer>().material.color);
	}
}
