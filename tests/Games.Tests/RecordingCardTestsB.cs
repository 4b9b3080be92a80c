using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Recording cards run as the app runs them: intro, question, recording skipped by the app's
/// button, a tap on the character, the three story parts, ReGame(true).
/// </summary>
public class RecordingCardTestsB : IDisposable
{
	AppUI ui;
	// Clips started on the speech channel (0), in order; errors the engine logged.
	List<string> heard = new List<string>();
	List<string> errors = new List<string>();
	AudioClip last;

	public RecordingCardTestsB()
	{
		Application.logMessageReceived += Logged;
		ui = HostScene.Build();
	}

	public void Dispose()
	{
		Application.logMessageReceived -= Logged;
	}

	void Logged(string message, string stack, LogType type)
	{
		if (type == LogType.Error)
			errors.Add(message);
	}

	/// <summary>Frames until the condition holds, noting each clip the child hears on channel 0.</summary>
	bool Run(Func<bool> until, float maxSeconds)
	{
		AudioSource voice = GameObject.Find("ARVoice").GetComponent<AudioSource>();
		return CardKit.RunUntil(() =>
		{
			AudioClip now = voice.isPlaying ? voice.clip : null;
			if (now != null && now != last)
				heard.Add(now.name);
			last = now;
			return until();
		}, maxSeconds);
	}

	void Run(float seconds)
	{
		Run(() => false, seconds);
	}

	/// <summary>
	/// The recording as the app sees it: the bar shows, the child presses skip, and the tap hint
	/// comes back; the story has not ended yet. Then the child taps the character.
	/// </summary>
	void SkipAndTap(ARLogicBase card, GameObject click, GameObject character)
	{
		Assert.True(Run(() => ui.messages.Contains("ProgressBar(true)"), 40));
		card.Skill();
		Assert.Equal("ProgressBar(false)", ui.messages[ui.messages.Count - 1]);
		Assert.True(Run(() => click.activeSelf, 6));
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		heard.Clear();
		HostScene.Tap(character);
		Assert.False(click.activeSelf);
	}

	/// <summary>The end: ReGame(true) reaches the UI with the end clip, after the story's clips.</summary>
	void AssertEnds(float maxSeconds, params int[] story)
	{
		Assert.True(Run(() => ui.messages.Contains("ReGame(true)"), maxSeconds));
		List<string> expected = new List<string>();
		foreach (int i in story)
			expected.Add("playVoice" + i);
		expected.Add("playVoice9");
		Assert.Equal(expected, heard);
		Assert.Empty(errors);
	}

	/// <summary>The card's 20 voice clips (its array comes made, with no clips in it).</summary>
	static AudioClip[] Voices()
	{
		AudioClip[] clips = new AudioClip[20];
		for (int i = 0; i < clips.Length; i++)
			clips[i] = HostScene.Clip("playVoice" + i, 2);
		return clips;
	}

	static GameObject Effect(Transform card, string name)
	{
		GameObject go = HostScene.Child(card, name);
		go.AddComponent<ParticleSystem>();
		return go;
	}

	[Fact]
	public void WindARShowsTheToyTheFishAndTheRainToTheEnd()
	{
		GameObject card = HostScene.Card("WindAR");
		Animation anim = CardKit.Anim(card, 2, "talk_02", "talk_01", "gave_01", "talk_03", "swimming_01", "rian_01", "san_01");
		Effect(card.transform, "Star");
		GameObject box = HostScene.Tappable(card.transform, "Box001", Vector3.zero);
		WindAR wind = CardKit.Fill(card.AddComponent<WindAR>());
		wind.playVoice = Voices();
		card.SetActive(true);

		SkipAndTap(wind, wind.Click, box);
		Assert.True(Run(() => wind.Toy_1.activeSelf, 2));
		Assert.True(Run(() => wind.yu.activeSelf, 12));
		Assert.True(anim.IsPlaying("swimming_01"));
		Assert.True(Run(() => !wind.yu.activeSelf, 6));
		Assert.True(Run(() => wind.shuidi.activeSelf, 6));
		Assert.True(anim.IsPlaying("rian_01"));
		Assert.True(Run(() => anim.IsPlaying("san_01") && !wind.shuidi.activeSelf, 3));
		AssertEnds(12, 5, 6, 7);
	}

	static YuanyuanAR Yuanyuan(out Animation anim, out GameObject tap)
	{
		GameObject card = HostScene.Card("YuanyuanAR");
		anim = CardKit.Anim(card, 2, "fk15_huahua", "fk15_shuohua", "fk15_dihuatongxunhuan", "fk15_kanxingxing", "fk15_shuijiao");
		CardKit.Anim(card, 3, "fk15_dihuatong");
		CardKit.Anim(HostScene.Child(card.transform, "feichuan"), 2, "fk14_fly");
		Effect(card.transform, "yan");
		Effect(card.transform, "star");
		HostScene.Child(card.transform, "EffectPos").transform.localPosition = new Vector3(2, 0, 0);
		tap = HostScene.Tappable(card.transform, "shaxiaopi_01", Vector3.zero);
		YuanyuanAR yuanyuan = CardKit.Fill(card.AddComponent<YuanyuanAR>());
		yuanyuan.playVoice = Voices();
		card.SetActive(true);
		return yuanyuan;
	}

	[Fact]
	public void YuanyuanARDrawsAsksAndEndsWithTheSpaceship()
	{
		Animation anim;
		GameObject tap;
		YuanyuanAR yuanyuan = Yuanyuan(out anim, out tap);

		Run(1);
		Assert.True(Run(() => yuanyuan.Changcheng.activeSelf, 6));
		Assert.True(Run(() => heard.Contains("playVoice0"), 4));
		Assert.False(yuanyuan.Changcheng.activeSelf);
		SkipAndTap(yuanyuan, yuanyuan.Click, tap);
		Assert.True(Run(() => yuanyuan.XingXing.activeSelf, 2));
		Assert.True(Run(() => anim.IsPlaying("fk15_kanxingxing"), 4));
		Assert.True(Run(() => yuanyuan.chuang.activeSelf, 5));
		Assert.True(anim.IsPlaying("fk15_shuijiao"));
		Assert.True(Run(() => !yuanyuan.shaxiaopi.activeSelf, 13));
		Assert.True(yuanyuan.feichuan.GetComponent<Animation>().IsPlaying("fk14_fly"));
		AssertEnds(6, 5, 6, 7);
	}

	[Fact]
	public void YuanyuanARPlaysTheMicrophoneClipToItsEndBeforeTheLoop()
	{
		Animation anim;
		GameObject tap;
		Yuanyuan(out anim, out tap);

		Assert.True(Run(() => ui.messages.Contains("ProgressBar(true)"), 40));
		float start = Time.time;
		while (Time.time < start + 2.9f)
		{
			Assert.True(anim.IsPlaying("fk15_dihuatong"));
			Assert.False(anim.IsPlaying("fk15_dihuatongxunhuan"));
			Run(1f / 30);
		}
		Run(0.2f);
		Assert.True(anim.IsPlaying("fk15_dihuatongxunhuan"));
		Assert.Empty(errors);
	}
}
