/*
 * Runs each recording card through its scripted story using the host scene and Engine frames. Make
 * builds the host scene and the card's own children, then adds the card. It points the card's
 * FixdedPosition at the page's object by reflection, fills the card and activates it. ui keeps the
 * AppUI whose messages record when the recording bar and the play-again prompt were shown.
 * SkipAndTap and Story walk the full story, while ResetAfterTheTap and the play-again tests call
 * ResetAll at chosen moments and check that later scenes never start.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The recording cards, each run as the app would: question, the recording with the child's skip,
/// the tap hint, the tap on the character and the three scenes up to the play-again prompt.
/// </summary>
public class RecordingCardTestsA
{
	/// <summary>
	/// ui is static and replaced by every Make, so Told and Bars always read the card made last.
	/// </summary>
	internal static AppUI ui;

	/// <summary>The host scene, then the card's own scene; the card wakes on the page's FixdedPosition.</summary>
	internal static T Make<T>(Action<Transform> scene) where T : ARLogicBase
	{
		ui = HostScene.Build();
		GameObject go = HostScene.Card(typeof(T).Name);
		scene(go.transform);
		T card = go.AddComponent<T>();
		// FixdedPosition is found two levels above the card, on the object Card put it under. The
		// field is set by its public name.
		typeof(T).GetField("FixdedPosition").SetValue(card, go.transform.parent.parent.Find("FixdedPosition").gameObject);
		CardKit.Fill(card);
		go.SetActive(true);
		return card;
	}

	internal static AudioClip Voice()
	{
		// Only the first AudioSource on ARVoice is read; the tests compare its clip with entries
		// of playVoice.
		return GameObject.Find("ARVoice").GetComponents<AudioSource>()[0].clip;
	}

	internal static bool Told(string message)
	{
		return ui.messages.Contains(message);
	}

	/// <summary>Skip once the recording bar shows (reply clip 3), the tap hint, a tap on the character.</summary>
	static void SkipAndTap(ARLogicBase card, AudioClip[] voice, GameObject click, GameObject hero)
	{
		// The bar gets up to 40 s to show. Skill must switch the voice to playVoice[3] at once,
		// the hint must show within 6 s, and the tap must hide it before any play-again prompt.
		Assert.True(CardKit.RunUntil(() => Told("ProgressBar(true)"), 40));
		card.Skill();
		Assert.Equal(voice[3], Voice());
		Assert.True(CardKit.RunUntil(() => click.activeSelf, 6));
		Assert.False(Told("ReGame(true)"));
		HostScene.Tap(hero);
		Assert.False(click.activeSelf);
	}

	/// <summary>
	/// The shortest path: SkipAndTap, then frames until ReGame(true) with the end clip 9; says
	/// whether the story showed what shown looks for on the way.
	/// </summary>
	static bool Story(ARLogicBase card, AudioClip[] voice, GameObject click, GameObject hero, Func<bool> shown)
	{
		SkipAndTap(card, voice, click, hero);
		bool seen = false;
		// seen is ORed every frame, so a scene that shows only briefly still counts. The wait ends
		// on ReGame(true), within 60 s.
		Assert.True(CardKit.RunUntil(() => { seen |= shown(); return Told("ReGame(true)"); }, 60));
		Assert.Equal(voice[9], Voice());
		return seen;
	}

	static int Bars()
	{
		// Counts every ProgressBar(true) message since the list was last cleared; a rise means a
		// new recording has opened.
		return ui.messages.FindAll(m => m == "ProgressBar(true)").Count;
	}

	/// <summary>The next recording skipped once it opens, the tap on the character once the hint shows, then play again at once.</summary>
	static void ResetAfterTheTap(ARLogicBase card, GameObject click, GameObject hero)
	{
		// The count is taken first so that only a newer bar counts.
		int bars = Bars();
		Assert.True(CardKit.RunUntil(() => Bars() > bars, 40));
		card.Skill();
		Assert.True(CardKit.RunUntil(() => click.activeSelf, 6));
		HostScene.Tap(hero);
		// ResetAll comes straight after the tap, before any scene has run.
		card.ResetAll();
	}

	static CupAR Cup(out GameObject hero)
	{
		CupAR c = Make<CupAR>(t =>
		{
			// Each child gets the named clips the card plays on it.
			CardKit.Anim(HostScene.Child(t, "tumeimei"), 3, "fk13_tumeimei_chuchang", "fk13_tumeimei_dihuatong01", "fk13_tumeimei_dihuatong02", "fk13_tumeimei_kaibaoxiang");
			CardKit.Anim(HostScene.Child(t, "tianxiaomao"), 2, "fk13_kaibaoxiang");
			CardKit.Anim(HostScene.Child(t, "juanjuanyang"), 2, "fk13_juanjuanyang_kaibaoxiang");
			HostScene.Child(t, "Star").AddComponent<ParticleSystem>();
		});
		// The tappable character is placed under tumeimei, which Make has already filled in.
		hero = HostScene.Tappable(c.tumeimei.transform, "tumeimei_01", Vector3.zero);
		return c;
	}

	[Fact]
	public void CupARTumeimeiOpensTheThreeChests()
	{
		CupAR c = Cup(out GameObject hero);
		Assert.True(Story(c, c.playVoice, c.Click, hero, () => c.juanjuanyang.GetComponent<Animation>().IsPlaying("fk13_juanjuanyang_kaibaoxiang")));
		Assert.True(c.baoxiang[0].activeSelf);
	}

	[Fact]
	public void CupARPlayAgainRightAfterTheTapKeepsTheChestsShutAndTheIntroForward()
	{
		CupAR c = Cup(out GameObject hero);
		ResetAfterTheTap(c, c.Click, hero);
		// For 30 s no chest may open and no prompt may show, and the intro clip's speed must be 1.
		Assert.False(CardKit.RunUntil(() => c.baoxiang[0].activeSelf || Told("ReGame(true)"), 30));
		Assert.Equal(1, c.tumeimei.GetComponent<Animation>()["fk13_tumeimei_chuchang"].speed);
	}

	static FoodAR Food(out GameObject hero)
	{
		FoodAR c = Make<FoodAR>(t => CardKit.Anim(t.gameObject, 2, "fk01_talk01", "fk01_eat01", "fk01_give", "fk01_talk02", "fk01_eat02", "fk01_kiss"));
		hero = HostScene.Tappable(c.transform, "zhuxiaopang_01", Vector3.zero);
		return c;
	}

	[Fact]
	public void FoodARZhuxiaopangEatsTheThreeToys()
	{
		FoodAR c = Food(out GameObject hero);
		Assert.True(Story(c, c.playVoice, c.Click, hero, () => c.Toy_3.activeSelf));
		// The card ends turned 180 degrees about y, to one decimal place.
		Assert.Equal(180, c.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void FoodARPlayAgainDuringTheRoundStartsItAfresh()
	{
		FoodAR c = Food(out GameObject hero);
		// Skill and then ResetAll during the first bar: a second bar must open within 20 s with
		// the hint hidden. A further ResetAll puts FixdedPosition back at local zero.
		Assert.True(CardKit.RunUntil(() => Bars() == 1, 40));
		c.Skill();
		c.ResetAll();
		Assert.True(CardKit.RunUntil(() => Bars() == 2, 20));
		Assert.False(c.Click.activeSelf);
		c.ResetAll();
		Assert.Equal(Vector3.zero, c.FixdedPosition.transform.localPosition);
		ResetAfterTheTap(c, c.Click, hero);
		// After the reset that follows the tap, 41 s pass with no toy and no prompt.
		Assert.False(CardKit.RunUntil(() => c.Toy_1.activeSelf || Told("ReGame(true)"), 41));
	}

	static ListenAndThinkAR Listen(out GameObject hero)
	{
		ListenAndThinkAR c = Make<ListenAndThinkAR>(t =>
		{
			CardKit.Anim(t.gameObject, 2, "tiaowu_01", "shuohua_01", "dihuatong_01", "zhuanquan_01", "zoulu_01", "shenlanyao_01", "xilian_01", "daiji_01", "kanxiaoyu_01");
			// Twenty tank parts and twenty fish objects, each fish with an idle clip.
			for (int i = 0; i < 20; i++)
			{
				HostScene.Child(t, "shuizuguan/part" + i);
				CardKit.Anim(HostScene.Child(t, "fishes" + i), 1, "idle");
			}
		});
		hero = HostScene.Tappable(c.transform, "miaoxiaomei_01", Vector3.zero);
		return c;
	}

	[Fact]
	public void ListenAndThinkARMiaoxiaomeiEndsAtTheFishTank()
	{
		ListenAndThinkAR c = Listen(out GameObject hero);
		Assert.True(Story(c, c.playVoice, c.Click, hero, () => c.youyongchi.activeSelf));
		// At the end the first fish plays idle and shuizuguan is hidden.
		Assert.True(c.fishes[0].IsPlaying("idle"));
		Assert.False(c.shuizuguan.activeSelf);
	}

	[Fact]
	public void ListenAndThinkARPlayAgainDuringTheQuestionOrTheShowStartsItAfresh()
	{
		ListenAndThinkAR c = Listen(out GameObject hero);
		// The test waits for playVoice[0], runs 5 s more and resets; no bar may then open within 9
		// s.
		Assert.True(CardKit.RunUntil(() => Voice() == c.playVoice[0], 15));
		Engine.Run(5);
		c.ResetAll();
		Assert.False(CardKit.RunUntil(() => Bars() > 0, 9));
		ResetAfterTheTap(c, c.Click, hero);
		Assert.False(CardKit.RunUntil(() => c.zhuozi.activeSelf || Told("ReGame(true)"), 45));
	}

	internal static TianxinAR Tianxin()
	{
		return Make<TianxinAR>(t =>
		{
			CardKit.Anim(t.gameObject, 2, "fk14_guancha", "fk14_dihuatong", "fk14_chuowugui", "fk14_eat", "fk14_kanbiao", "fk14_beishubao");
			CardKit.Anim(HostScene.Child(t, "wugui"), 2, "fk14_paxing", "fk14_suodaokeli");
			HostScene.Child(t, "Star").AddComponent<ParticleSystem>();
			HostScene.Child(t, "yan").AddComponent<ParticleSystem>();
		});
	}

	[Fact]
	public void TianxinARJuanjuanyangPokesTheTortoise()
	{
		TianxinAR c = Tianxin();
		GameObject hero = HostScene.Tappable(c.transform, "juanjuanyang_01", Vector3.zero);
		Assert.True(Story(c, c.playVoice, c.Click, hero, () => c.wugui.GetComponent<Animation>().IsPlaying("fk14_suodaokeli")));
		// shubao stays hidden at the end.
		Assert.False(c.shubao.activeSelf);
	}

	[Fact]
	public void TianxinARPlayAgainRightAfterTheTapDropsTheShow()
	{
		TianxinAR c = Tianxin();
		GameObject hero = HostScene.Tappable(c.transform, "juanjuanyang_01", Vector3.zero);
		ResetAfterTheTap(c, c.Click, hero);
		// For 40 s there is no canzhuo and no prompt.
		Assert.False(CardKit.RunUntil(() => c.canzhuo.activeSelf || Told("ReGame(true)"), 40));
	}

	static CloudAR Cloud()
	{
		return Make<CloudAR>(t =>
		{
			CardKit.Anim(t.gameObject, 2, "eat_02", "talk_01", "give_01", "eat_01", "kouzi_01");
			CardKit.Anim(HostScene.Child(t, "Toy_3"), 1, "walk_01");
			HostScene.Child(t, "Star").AddComponent<ParticleSystem>();
		});
	}

	[Fact]
	public void CloudARZhuxiaopangWatchesTheToyWalk()
	{
		CloudAR c = Cloud();
		GameObject hero = HostScene.Tappable(c.transform, "zhuxiaopang_01", Vector3.zero);
		Assert.True(Story(c, c.playVoice, c.Click, hero, () => c.Toy_3.GetComponent<Animation>().IsPlaying("walk_01")));
		Assert.True(c.xiguapi.activeSelf);
	}

	[Fact]
	public void CloudARPlayAgainDuringTheRecordingOrTheToysStartsAfresh()
	{
		CloudAR c = Cloud();
		GameObject hero = HostScene.Tappable(c.transform, "zhuxiaopang_01", Vector3.zero);
		Assert.True(CardKit.RunUntil(() => Told("ProgressBar(true)"), 40));
		c.ResetAll();
		// Clearing the messages after ResetAll keeps SkipAndTap's wait from matching the first
		// round's bar.
		ui.messages.Clear();
		Assert.False(c.HuaTong.activeSelf);
		SkipAndTap(c, c.playVoice, c.Click, hero);
		Assert.True(CardKit.RunUntil(() => c.Toy_3.activeSelf, 10));
		// Reset once Toy_3 shows: for the next 15 s neither toy nor the prompt may appear.
		c.ResetAll();
		Assert.False(CardKit.RunUntil(() => c.Toy_3.activeSelf || c.Toy_4.activeSelf || Told("ReGame(true)"), 15));
	}

	static LongAndLongAR LongAndLong()
	{
		return Make<LongAndLongAR>(t =>
		{
			CardKit.Anim(t.gameObject, 2, "fk03_guancha", "fk03_dihuatong", "fk03_look", "fk03_eat", "fk03_tiaowang");
			CardKit.Anim(HostScene.Child(t, "Toy_3"), 2, "fk03_xizao");
			HostScene.Child(t, "pos2").transform.localPosition = new Vector3(0, 1, 0);
			// POS is a root object, not under the card. At the end, FixdedPosition must sit
			// exactly where POS is.
			new GameObject("POS").transform.position = new Vector3(0, 2, 5);
		});
	}

	[Fact]
	public void LongAndLongARJuanjuanyangBathesAndEnds()
	{
		LongAndLongAR c = LongAndLong();
		GameObject hero = HostScene.Tappable(c.transform, "juanjuanyang_01", Vector3.zero);
		Animation anim = c.GetComponent<Animation>();
		int eating = 0, otherClip = 0;
		Assert.True(Story(c, c.playVoice, c.Click, hero, () =>
		{
			// While the eating voice plays, the eat clip plays, not the jump.
			if (TapCardTestsB.Heard(0) == "playVoice12")
			{
				// eating counts frames in which Heard(0) is playVoice12. otherClip counts those
				// frames where fk03_eat is not playing or fk03_tiaowang is.
				eating++;
				if (!anim.IsPlaying("fk03_eat") || anim.IsPlaying("fk03_tiaowang"))
					otherClip++;
			}
			return c.Water.activeSelf;
		}));
		// More than ten eating frames show that the check really ran.
		Assert.True(eating > 10);
		Assert.Equal(0, otherClip);
		Assert.Equal(GameObject.Find("POS").transform.position, c.FixdedPosition.transform.position);
	}

	/// <summary>Play again as the tub comes, as the water moves and as the tub shrinks: the star and the eating never come.</summary>
	[Fact]
	public void LongAndLongARPlayAgainDuringTheBathStartsAfresh()
	{
		LongAndLongAR c = LongAndLong();
		GameObject hero = HostScene.Tappable(c.transform, "juanjuanyang_01", Vector3.zero);
		// Three moments in turn: Toy_3 shown, Water shown, and Toy_3's x scale under 0.4. Each
		// gets a fresh SkipAndTap, then a reset with cleared messages. After each, neither Star
		// nor Toy_4 may show within 10 s.
		foreach (Func<bool> moment in new Func<bool>[] { () => c.Toy_3.activeSelf, () => c.Water.activeSelf, () => c.Toy_3.transform.localScale.x < 0.4f })
		{
			SkipAndTap(c, c.playVoice, c.Click, hero);
			Assert.True(CardKit.RunUntil(moment, 10));
			c.ResetAll();
			ui.messages.Clear();
			Assert.False(CardKit.RunUntil(() => c.Star.activeSelf || c.Toy_4.activeSelf, 10));
		}
	}

	/// <summary>The friend waits 2 along z from the spot it walks to.</summary>
	static ParkAR Park()
	{
		return Make<ParkAR>(t =>
		{
			CardKit.Anim(t.gameObject, 2, "fk07_kaichang", "fk07_dihuatong", "fk07_xunhuan", "fk07_eat", "fk07_nahuabi");
			// tianxiaomiao starts at local (0, 0, 2). It goes below z 1.5 while walking in, and
			// ResetAll puts it back at 2.
			CardKit.Anim(HostScene.Child(t, "tianxiaomiao"), 1, "fk07_walk", "fk07_idel").transform.localPosition = new Vector3(0, 0, 2);
			HostScene.Child(t, "Star").AddComponent<ParticleSystem>();
		});
	}

	[Fact]
	public void ParkARTianxiaomiaoWalksIn()
	{
		ParkAR c = Park();
		GameObject hero = HostScene.Tappable(c.transform, "juanjuanyang_01", Vector3.zero);
		Assert.True(Story(c, c.playVoice, c.Click, hero, () => c.tianxiaomiao.GetComponent<Animation>().IsPlaying("fk07_walk")));
		Assert.True(c.tianxiaomiao.activeSelf);
		c.ResetAll();
		Assert.Equal(new Vector3(0, 0, 2), c.tianxiaomiao.transform.localPosition);
	}

	[Fact]
	public void ParkARPlayAgainDuringTheWalkInStartsAfresh()
	{
		ParkAR c = Park();
		Transform friend = c.tianxiaomiao.transform;
		SkipAndTap(c, c.playVoice, c.Click, HostScene.Tappable(c.transform, "juanjuanyang_01", Vector3.zero));
		Assert.True(CardKit.RunUntil(() => friend.localPosition.z < 1.5f, 40));
		c.ResetAll();
		// For 15 s after the reset, the friend stays at z 2, Heard(0) never gives playVoice14 and
		// no prompt shows.
		Assert.False(CardKit.RunUntil(() => friend.localPosition.z != 2 || TapCardTestsB.Heard(0) == "playVoice14" || Told("ReGame(true)"), 15));
	}

	internal static RedBalloonAR RedBalloon()
	{
		return Make<RedBalloonAR>(t =>
		{
			CardKit.Anim(t.gameObject, 2, "fk05_tiaowu01", "fk05_talk01", "fk05_huatong01", "fk05_zhuanquan01", "fk05_zuoxia01", "fk05_zhaojingzi");
			CardKit.Anim(HostScene.Child(t, "mama"), 2, "fk05_daixianglian");
			HostScene.Child(t, "Star").AddComponent<ParticleSystem>();
		});
	}

	[Fact]
	public void RedBalloonARMiaoxiaomeiFliesWithMama()
	{
		RedBalloonAR c = RedBalloon();
		// The tappable character sits under miaoxiaomei, not under the card root.
		GameObject hero = HostScene.Tappable(c.miaoxiaomei.transform, "miaoxiaomei_01", Vector3.zero);
		Assert.True(Story(c, c.playVoice, c.Click, hero, () => c.mama.GetComponent<Animation>().IsPlaying("fk05_daixianglian")));
		// jingzi shows at the end.
		Assert.True(c.jingzi.activeSelf);
	}
}
