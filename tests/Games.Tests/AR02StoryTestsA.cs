using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// AR02_01..08 run as the app runs them: intro, question, the recording skipped by the app's button
/// once it shows, the reply, the child's taps, the story, ReGame(true).
/// </summary>
public class AR02StoryTestsA
{
	// Clips started on the speech channel (0), in order; errors logged by card code.
	internal static readonly List<string> heard = new List<string>();
	internal static readonly List<string> errors = new List<string>();
	static AudioClip last;

	static AR02StoryTestsA()
	{
		Application.logMessageReceived += (m, s, t) => { if (t == LogType.Error) errors.Add(m); };
	}

	/// <summary>The host scene, then the card with the children build makes and the rest filled.</summary>
	internal static T Open<T>(out AppUI ui, Action<Transform> build) where T : ARLogicBase
	{
		ui = HostScene.Build();
		heard.Clear();
		errors.Clear();
		last = null;
		GameObject go = HostScene.Card(typeof(T).Name);
		build(go.transform);
		T card = CardKit.Fill(go.AddComponent<T>());
		go.SetActive(true);
		return card;
	}

	/// <summary>Runs frames until cond holds (at most max s), noting the clips the child hears.</summary>
	internal static bool Until(Func<bool> cond, float max)
	{
		AudioSource speech = GameObject.Find("ARVoice").GetComponent<AudioSource>();
		return CardKit.RunUntil(() =>
		{
			AudioClip now = speech.isPlaying ? speech.clip : null;
			if (now != null && now != last)
				heard.Add(now.name);
			last = now;
			return cond();
		}, max);
	}

	/// <summary>Waits for the recording bar, presses skip, and waits for the reply to end (ring shown).</summary>
	internal static void Answer(AppUI ui, ARLogicBase card, GameObject ring)
	{
		Assert.True(Until(() => ui.messages.Contains("ProgressBar(true)"), 30));
		card.Skill();
		Assert.True(Until(() => ring.activeSelf, 10));
	}

	/// <summary>The last tap: nothing has ended before it, ReGame(true) comes within max s after.</summary>
	static void LastTap(AppUI ui, GameObject target, float max)
	{
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		HostScene.Tap(target);
		Assert.True(Until(() => ui.messages.Contains("ReGame(true)"), max));
		Assert.Equal("ReGame(true)", ui.messages[ui.messages.Count - 1]);
		Assert.Empty(errors);
	}

	static void Children(Transform parent, int n)
	{
		for (int i = 0; i < n; i++)
			HostScene.Child(parent, "part" + i);
	}

	static Vector3 X(float x) { return new Vector3(x, 0, 0); }

	[Fact]
	public void OutingStory_TheSheepThePhoneAndTheWatchLeadToTheMap()
	{
		GameObject sheep = null, phone = null, watch = null;
		AR02_01OutingStory card = Open<AR02_01OutingStory>(out AppUI ui, t =>
		{
			Children(HostScene.Child(t, "fk07_01").AddComponent<Animation>().transform, 14);
			HostScene.Child(t, "fk02_01_dianhua/fk02_01_dianhua_02");
			HostScene.Child(t, "fk02_01_shoubiao/map");
			HostScene.Child(t, "wait").AddComponent<MeshRenderer>();
			sheep = HostScene.Tappable(t, "juanjuanyang_01", X(0));
			phone = HostScene.Tappable(t, "fk02_01_dianhua/fk02_01_dianhua_00", X(-2));
			watch = HostScene.Tappable(t, "fk02_01_shoubiao/fk02_01_shoubiao_00", X(2));
		});
		Answer(ui, card, card.Rings[0]);
		HostScene.Tap(sheep);
		Assert.True(Until(() => card.Rings[1].activeSelf, 20));
		HostScene.Tap(phone);
		Assert.True(Until(() => card.Rings[2].activeSelf, 20));
		LastTap(ui, watch, 6);
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips9", "clips5", "clips10", "clips6" }, heard);
		Assert.True(card.transform.Find("fk02_01_shoubiao/map").gameObject.activeSelf);
	}
}
