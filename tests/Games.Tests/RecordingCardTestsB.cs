/*
 * Drives each recording card through its whole story on a freshly built host scene and checks the
 * order of what it shows, plays and tells the UI. A static builder per card makes the card object,
 * its Animation clips, effect children and tappable character, then fills the component before
 * activating the card. The story tests pass the recording and the tap through SkipAndTap, follow
 * the story by waiting on objects and clips, and finish with AssertEnds. The play-again tests call
 * ResetAll mid-story, through PlayAgainMidStory or directly, and check that nothing of the old run
 * shows up afterwards. The helpers of one test share ui and CardKit's heard and errors lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Recording cards run as the app runs them: intro, question, recording skipped by the app's
/// button, a tap on the character, the three story parts, ReGame(true).
/// </summary>
public class RecordingCardTestsB
{
	/// <summary>
	/// The host scene's UI; the tests read its messages list to see what the card told the app,
	/// such as ProgressBar(true) or ReGame(true).
	/// </summary>
	AppUI ui;

	/// <summary>
	/// xunit makes a new instance for each test, so each test starts on a freshly built scene with
	/// CardKit listening again.
	/// </summary>
	public RecordingCardTestsB()
	{
		ui = HostScene.Build();
		CardKit.Listen();
	}

	/// <summary>
	/// Advances the game by the given seconds: the condition never holds, so RunUntil runs to its
	/// limit and its false result is ignored.
	/// </summary>
	void Run(float seconds)
	{
		CardKit.RunUntil(() => false, seconds);
	}

	/// <summary>
	/// The recording as the app sees it: the bar shows, the child presses skip, and the tap hint
	/// comes back; the story has not ended yet. Then the child taps the character.
	/// </summary>
	void SkipAndTap(ARLogicBase card, GameObject click, GameObject character)
	{
		// Waits up to 40 s for the card to turn the recording bar on, which comes after the intro
		// and question.
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 40));
		// Skill is the app's skip button, and the card must answer within the same call, so
		// ProgressBar(false) is already the last message right after it.
		card.Skill();
		Assert.Equal("ProgressBar(false)", ui.messages[ui.messages.Count - 1]);
		// The tap hint Click must come back within 6 s, and the story must not have ended by then.
		Assert.True(CardKit.RunUntil(() => click.activeSelf, 6));
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		// heard is cleared here, so AssertEnds compares only the clips played after the tap.
		CardKit.heard.Clear();
		// The tap must hide the hint within the same call.
		HostScene.Tap(character);
		Assert.False(click.activeSelf);
	}

	/// <summary>The end: ReGame(true) reaches the UI with the end clip, after the story's clips.</summary>
	void AssertEnds(float maxSeconds, params int[] story)
	{
		// Builds the expected clips as the story numbers in order and then playVoice9 as the end
		// clip. For example, AssertEnds(12, 5, 6, 7) expects exactly playVoice5, playVoice6,
		// playVoice7, playVoice9 since the tap, and nothing else.
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), maxSeconds));
		List<string> expected = new List<string>();
		foreach (int i in story)
			expected.Add("playVoice" + i);
		expected.Add("playVoice9");
		Assert.Equal(expected, CardKit.heard);
		// No error may have been collected during the whole run.
		Assert.Empty(CardKit.errors);
	}

	/// <summary>
	/// Makes a named child of the card that carries a ParticleSystem, so an effect object of that
	/// name exists when the card is filled.
	/// </summary>
	static GameObject Effect(Transform card, string name)
	{
		GameObject go = HostScene.Child(card, name);
		go.AddComponent<ParticleSystem>();
		return go;
	}

	/// <summary>Play again in the middle of the story: nothing of the old run comes back or ends the new one.</summary>
	void PlayAgainMidStory(ARLogicBase card, Transform camera, Func<bool> oldRun)
	{
		// ResetAll must put the camera transform back to zero at once. For 20 s after it, neither
		// the old run's next step nor ReGame(true) may appear, so here RunUntil returning false is
		// the pass.
		card.ResetAll();
		Assert.Equal(Vector3.zero, camera.localPosition);
		Assert.False(CardKit.RunUntil(() => oldRun() || ui.messages.Contains("ReGame(true)"), 20));
	}

	/// <summary>
	/// The component is added and filled before the card is activated, so it starts with Box001 and
	/// the Star effect already in place; the Animation and box come back through out parameters for
	/// the checks and the tap.
	/// </summary>
	static WindAR Wind(out Animation anim, out GameObject box)
	{
		GameObject card = HostScene.Card("WindAR");
		anim = CardKit.Anim(card, 2, "talk_02", "talk_01", "gave_01", "talk_03", "swimming_01", "rian_01", "san_01");
		Effect(card.transform, "Star");
		box = HostScene.Tappable(card.transform, "Box001", Vector3.zero);
		WindAR wind = CardKit.Fill(card.AddComponent<WindAR>());
		card.SetActive(true);
		return wind;
	}

	[Fact]
	public void WindARShowsTheToyTheFishAndTheRainToTheEnd()
	{
		Animation anim;
		GameObject box;
		WindAR wind = Wind(out anim, out box);

		SkipAndTap(wind, wind.Click, box);
		// Each step gets its own time limit, so a step that comes late fails at that step rather
		// than at the end.
		Assert.True(CardKit.RunUntil(() => wind.Toy_1.activeSelf, 2));
		Assert.True(CardKit.RunUntil(() => wind.yu.activeSelf, 12));
		// Checked on the frame yu turns on, so swimming_01 must already be playing then.
		Assert.True(anim.IsPlaying("swimming_01"));
		Assert.True(CardKit.RunUntil(() => !wind.yu.activeSelf, 6));
		Assert.True(CardKit.RunUntil(() => wind.shuidi.activeSelf, 6));
		Assert.True(anim.IsPlaying("rian_01"));
		// Needs san_01 playing while shuidi is already off, within 3 s.
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("san_01") && !wind.shuidi.activeSelf, 3));
		AssertEnds(12, 5, 6, 7);
	}

	[Fact]
	public void WindARPlayAgainMidStoryStopsTheToyStory()
	{
		Animation anim;
		GameObject box;
		WindAR wind = Wind(out anim, out box);

		SkipAndTap(wind, wind.Click, box);
		Assert.True(CardKit.RunUntil(() => wind.Toy_1.activeSelf, 2));
		// yu turning on after the reset would mean the old story went on.
		PlayAgainMidStory(wind, wind.FixdedPosition.transform, () => wind.yu.activeSelf);
	}

	static YuanyuanAR Yuanyuan(out Animation anim, out GameObject tap)
	{
		GameObject card = HostScene.Card("YuanyuanAR");
		anim = CardKit.Anim(card, 2, "fk15_huahua", "fk15_shuohua", "fk15_dihuatongxunhuan", "fk15_kanxingxing", "fk15_shuijiao");
		// A second CardKit.Anim call on the same card, passed 3 where the others pass 2, carries
		// fk15_dihuatong.
		CardKit.Anim(card, 3, "fk15_dihuatong");
		CardKit.Anim(HostScene.Child(card.transform, "feichuan"), 2, "fk14_fly");
		Effect(card.transform, "yan");
		Effect(card.transform, "star");
		HostScene.Child(card.transform, "EffectPos").transform.localPosition = new Vector3(2, 0, 0);
		tap = HostScene.Tappable(card.transform, "shaxiaopi_01", Vector3.zero);
		YuanyuanAR yuanyuan = CardKit.Fill(card.AddComponent<YuanyuanAR>());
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
		// One second in, Changcheng must show within 6 s, and it must be off again by the time
		// playVoice0 is heard.
		Assert.True(CardKit.RunUntil(() => yuanyuan.Changcheng.activeSelf, 6));
		Assert.True(CardKit.RunUntil(() => CardKit.heard.Contains("playVoice0"), 4));
		Assert.False(yuanyuan.Changcheng.activeSelf);
		SkipAndTap(yuanyuan, yuanyuan.Click, tap);
		Assert.True(CardKit.RunUntil(() => yuanyuan.XingXing.activeSelf, 2));
		// fk15_kanxingxing follows XingXing within 4 s; chuang then shows with fk15_shuijiao
		// already playing.
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("fk15_kanxingxing"), 4));
		Assert.True(CardKit.RunUntil(() => yuanyuan.chuang.activeSelf, 5));
		Assert.True(anim.IsPlaying("fk15_shuijiao"));
		// At the frame shaxiaopi goes off (within 13 s), feichuan's own Animation must be playing
		// fk14_fly.
		Assert.True(CardKit.RunUntil(() => !yuanyuan.shaxiaopi.activeSelf, 13));
		Assert.True(yuanyuan.feichuan.GetComponent<Animation>().IsPlaying("fk14_fly"));
		AssertEnds(6, 5, 6, 7);
		// After the end, play again must bring tiaosepan back and put the card's own transform
		// back at the origin.
		yuanyuan.ResetAll();
		Assert.True(yuanyuan.tiaosepan.activeSelf);
		Assert.Equal(Vector3.zero, yuanyuan.transform.localPosition);
	}

	[Fact]
	public void YuanyuanARPlayAgainDuringTheRecordingTurnsTheCameraBackAndDropsItsTimers()
	{
		Animation anim;
		GameObject tap;
		YuanyuanAR yuanyuan = Yuanyuan(out anim, out tap);

		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 40));
		// Play again while the bar is up must zero FixedPostion's rotation at once. The 35 s that
		// follow let any timer left from the old recording fire, and none may send Skill2(true).
		yuanyuan.ResetAll();
		Assert.Equal(Vector3.zero, yuanyuan.FixedPostion.localEulerAngles);
		Run(35);
		Assert.DoesNotContain("Skill2(true)", ui.messages);
	}

	[Fact]
	public void YuanyuanARPlaysTheMicrophoneClipToItsEndBeforeTheLoop()
	{
		Animation anim;
		GameObject tap;
		Yuanyuan(out anim, out tap);

		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 40));
		// For about 2.9 s after the bar appears, the first clip fk15_dihuatong must play and the
		// loop must not. 0.2 s later, the loop fk15_dihuatongxunhuan must have taken over.
		float start = Time.time;
		// Time.time only moves through Run, so the loop checks about 87 frames of 1/30 s (2.9 ×
		// 30).
		while (Time.time < start + 2.9f)
		{
			Assert.True(anim.IsPlaying("fk15_dihuatong"));
			Assert.False(anim.IsPlaying("fk15_dihuatongxunhuan"));
			Run(1f / 30);
		}
		Run(0.2f);
		Assert.True(anim.IsPlaying("fk15_dihuatongxunhuan"));
		Assert.Empty(CardKit.errors);
	}

	static ChuangKeAR ChuangKe(out Animation anim, out GameObject tap)
	{
		GameObject card = HostScene.Card("ChuangKeAR");
		anim = CardKit.Anim(card, 2, "fk02_huahua", "fk02_talk", "fk02_give", "fk02_walk", "fk02_look", "fk02_weishi", "fk02_eat", "fk02_jump", "fk02_bishengao");
		// baba gets its own Animation with fk02_idel; shaxiaopi_01 at the origin is the tap
		// target.
		CardKit.Anim(HostScene.Child(card.transform, "baba"), 2, "fk02_idel");
		HostScene.Child(card.transform, "EffectPos").transform.localPosition = new Vector3(2, 0, 0);
		tap = HostScene.Tappable(card.transform, "shaxiaopi_01", Vector3.zero);
		ChuangKeAR chuangKe = CardKit.Fill(card.AddComponent<ChuangKeAR>());
		card.SetActive(true);
		return chuangKe;
	}

	[Fact]
	public void ChuangKeARDrawsTheWallThenEndsMeasuringWithDad()
	{
		Animation anim;
		GameObject tap;
		ChuangKeAR chuangKe = ChuangKe(out anim, out tap);

		Run(1);
		Assert.True(CardKit.RunUntil(() => chuangKe.Changcheng.activeSelf, 6));
		Assert.True(CardKit.RunUntil(() => CardKit.heard.Contains("playVoice0"), 4));
		SkipAndTap(chuangKe, chuangKe.Click, tap);
		// lou and birdfly must show together, and birdfly must be off again once star shows.
		Assert.True(CardKit.RunUntil(() => chuangKe.lou.activeSelf && chuangKe.birdfly.activeSelf, 2));
		Assert.True(CardKit.RunUntil(() => chuangKe.star.activeSelf, 12));
		Assert.False(chuangKe.birdfly.activeSelf);
		Assert.True(CardKit.RunUntil(() => chuangKe.shuye.activeSelf, 8));
		Assert.True(anim.IsPlaying("fk02_weishi"));
		// fk02_jump, then baba, then fk02_bishengao, each within its own limit.
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("fk02_jump"), 9));
		Assert.True(CardKit.RunUntil(() => chuangKe.baba.activeSelf, 3));
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("fk02_bishengao"), 9));
		// This card has five story clips, in the order 5, 13, 6, 12, 7, before the end clip.
		AssertEnds(15, 5, 13, 6, 12, 7);
	}

	/// <summary>The walk beside dad stays on the page (the marker is off the world origin); play again stops it on the spot.</summary>
	[Fact]
	public void ChuangKeARWalksOnThePageAndPlayAgainStopsTheWalk()
	{
		Animation anim;
		GameObject tap;
		ChuangKeAR chuangKe = ChuangKe(out anim, out tap);
		Transform t = chuangKe.transform;

		SkipAndTap(chuangKe, chuangKe.Click, tap);
		// Waits up to 40 s for the walk to carry the card past x = -1, while z must stay 0 to 3
		// decimal places.
		Assert.True(CardKit.RunUntil(() => t.localPosition.x < -1, 40));
		Assert.Equal(0, t.localPosition.z, 3);
		// After ResetAll, the position must stay exactly zero and no end may come for 15 s, so any
		// later step of the old walk would fail the test.
		chuangKe.ResetAll();
		Assert.False(CardKit.RunUntil(() => t.localPosition != Vector3.zero || ui.messages.Contains("ReGame(true)"), 15));
	}

	[Fact]
	public void LoneWolfARRainsOnTheFishGrowsTheTreeAndEnds()
	{
		GameObject card = HostScene.Card("LoneWolfAR");
		Animation anim = CardKit.Anim(card, 2, "fk12_eat01", "fk12_eat02", "fk12_dihuatong01", "fk12_dihuatong02", "fk12_fachou");
		Animation fish = CardKit.Anim(HostScene.Child(card.transform, "yu"), 2, "fk12_zhengzha", "Take 001");
		Effect(card.transform, "Star");
		Effect(card.transform, "yantree");
		GameObject tap = HostScene.Tappable(card.transform, "daweilang_01", Vector3.zero);
		LoneWolfAR wolf = CardKit.Fill(card.AddComponent<LoneWolfAR>());
		card.SetActive(true);

		SkipAndTap(wolf, wolf.Click, tap);
		// tudi and Rain come on together within 3 s of the tap.
		Assert.True(CardKit.RunUntil(() => wolf.tudi.activeSelf, 3));
		Assert.True(wolf.Rain.activeSelf);
		// The ground rises for 1 s; only when it stands does the water swell and the fish swim.
		Run(0.9f);
		Assert.Equal(0, wolf.shui.transform.localScale.x);
		Assert.True(CardKit.RunUntil(() => wolf.shui.transform.localScale.x > 0, 0.3f));
		Assert.Equal(1, wolf.tudi.transform.localScale.y);
		Assert.True(fish.IsPlaying("fk12_zhengzha"));
		// The fish Animation must move from fk12_zhengzha to Take 001 within 2.2 s.
		Assert.True(CardKit.RunUntil(() => fish.IsPlaying("Take 001"), 2.2f));
		Assert.True(CardKit.RunUntil(() => wolf.tree.activeSelf, 12));
		// tudi must be gone by the time tree shows.
		Assert.False(wolf.tudi.activeSelf);
		Assert.True(CardKit.RunUntil(() => wolf.wuzi.activeSelf, 9));
		Assert.True(wolf.Pen.activeSelf);
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("fk12_fachou"), 1.5f));
		AssertEnds(11, 5, 6, 7);
	}

	[Fact]
	public void VaseARShootsWaterThenRainsAndEnds()
	{
		GameObject card = HostScene.Card("VaseAR");
		CardKit.Anim(card, 2, "fk11_talk01", "fk11_give01", "fk11_give02");
		// boy is shaxiaopi's Animation and pig is zhuxiaopang's; both are checked apart from the
		// card's own clips.
		Animation boy = CardKit.Anim(HostScene.Child(card.transform, "shaxiaopi"), 2, "fk11_run", "fk11_talk", "fk11_idel01");
		Animation pig = CardKit.Anim(HostScene.Child(card.transform, "zhuxiaopang"), 2, "ar11_sheji");
		Effect(card.transform, "StarEffect");
		GameObject tap = HostScene.Tappable(card.transform, "tumeimei_01", Vector3.zero);
		VaseAR vase = CardKit.Fill(card.AddComponent<VaseAR>());
		card.SetActive(true);

		SkipAndTap(vase, vase.Click, tap);
		Assert.True(CardKit.RunUntil(() => boy.IsPlaying("fk11_run"), 3.5f));
		Assert.True(CardKit.RunUntil(() => vase.zhuxiaopang.activeSelf, 11));
		Assert.True(CardKit.RunUntil(() => vase.water.activeSelf, 1.5f));
		Assert.True(pig.IsPlaying("ar11_sheji"));
		Assert.True(vase.gunG.activeSelf);
		Assert.True(CardKit.RunUntil(() => !vase.zhuxiaopang.activeSelf, 3.5f));
		// water must be off at the frame zhuxiaopang leaves.
		Assert.False(vase.water.activeSelf);
		Assert.True(CardKit.RunUntil(() => vase.Rain.activeSelf, 6));
		Assert.True(boy.IsPlaying("fk11_talk"));
		// Six story clips, 5, 6, 12, 8, 7, 10, then the end clip; Rain must be off once the end
		// has come.
		AssertEnds(8, 5, 6, 12, 8, 7, 10);
		Assert.False(vase.Rain.activeSelf);
	}

	static FriendsAR Friends(out Animation scene, out GameObject box)
	{
		GameObject card = HostScene.Card("FriendsAR");
		CardKit.Anim(card, 2, "talk_01", "talk_02", "talk_03", "gave_01", "fa04_talk01");
		scene = CardKit.Anim(HostScene.Child(card.transform, "Scene"), 2, "fk11_tumeimei_run", "fk11_tumeimei_football", "fk11_yongbao");
		Effect(card.transform, "Star");
		box = HostScene.Tappable(card.transform, "Box001", Vector3.zero);
		// POS1 and POS2 mirror each other on x, at (1, 1, -2) and (-1, 1, -2).
		HostScene.Child(card.transform, "POS1").transform.localPosition = new Vector3(1, 1, -2);
		HostScene.Child(card.transform, "POS2").transform.localPosition = new Vector3(-1, 1, -2);
		FriendsAR friends = CardKit.Fill(card.AddComponent<FriendsAR>());
		card.SetActive(true);
		return friends;
	}

	[Fact]
	public void FriendsAROpensTheBoxPlaysFootballAndEndsWithAHug()
	{
		Animation scene;
		GameObject box;
		FriendsAR friends = Friends(out scene, out box);

		SkipAndTap(friends, friends.Click, box);
		// The tap hides box itself as well as the hint.
		Assert.False(box.activeSelf);
		// tumeimei and ball must show together; ball is off again once StarEffect shows.
		Assert.True(CardKit.RunUntil(() => friends.tumeimei.activeSelf && friends.ball.activeSelf, 2.2f));
		Assert.True(CardKit.RunUntil(() => scene.IsPlaying("fk11_tumeimei_football"), 2));
		Assert.True(CardKit.RunUntil(() => friends.StarEffect.activeSelf, 5));
		Assert.False(friends.ball.activeSelf);
		Assert.True(CardKit.RunUntil(() => friends.zhuxiaopang.activeSelf && friends.floor.activeSelf, 13));
		Assert.True(CardKit.RunUntil(() => scene.IsPlaying("fk11_yongbao"), 2.5f));
		AssertEnds(6, 5, 6, 7);
	}

	/// <summary>Play again just after the skip, then as the camera flies to the ball: no tap hint, friend or end follows.</summary>
	[Fact]
	public void FriendsARPlayAgainAfterTheSkipOrDuringTheCutSceneStartsAfresh()
	{
		Animation scene;
		GameObject box;
		FriendsAR friends = Friends(out scene, out box);

		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 40));
		// Skip followed at once by play again. The messages are cleared so that the second
		// SkipAndTap sees only the new run's ProgressBar(true), and Click from the skipped run
		// must not come back within 6 s.
		friends.Skill();
		friends.ResetAll();
		ui.messages.Clear();
		Assert.False(CardKit.RunUntil(() => friends.Click.activeSelf, 6));
		SkipAndTap(friends, friends.Click, box);
		// playVoice5 within 2 s marks the story under way; the second ResetAll must then keep
		// tumeimei, StarEffect and the end away for 15 s.
		Assert.True(CardKit.RunUntil(() => CardKit.heard.Contains("playVoice5"), 2));
		friends.ResetAll();
		Assert.False(CardKit.RunUntil(() => friends.tumeimei.activeSelf || friends.StarEffect.activeSelf || ui.messages.Contains("ReGame(true)"), 15));
	}

	static TriangleAR Triangle(out Animation anim, out GameObject tap)
	{
		GameObject card = HostScene.Card("TriangleAR");
		anim = CardKit.Anim(card, 2, "fk04_wudao01", "fk04_xuanzhuan01", "fk04_chuchang01", "fk04_dajian01", "fk04_tian01", "fa04_talk01", "fa04_dihuatong01", "fa04_idel01", "fa04_idel02");
		CardKit.Anim(HostScene.Child(card.transform, "Toy_3"), 2, "fk04_piao01");
		tap = HostScene.Tappable(card.transform, "miaoxiaomei_01", Vector3.zero);
		TriangleAR triangle = CardKit.Fill(card.AddComponent<TriangleAR>());
		card.SetActive(true);
		return triangle;
	}

	[Fact]
	public void TriangleARThrowsTheToysFliesThePlaneAndEnds()
	{
		Animation anim;
		GameObject tap;
		TriangleAR triangle = Triangle(out anim, out tap);
		// Toy_3's own Animation, checked for fk04_piao01.
		Animation plane = triangle.Toy_3.GetComponent<Animation>();

		SkipAndTap(triangle, triangle.Click, tap);
		Assert.True(CardKit.RunUntil(() => triangle.Toy_1.activeSelf && triangle.Toy_2.activeSelf, 1.2f));
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("fk04_dajian01"), 5.5f));
		Assert.True(CardKit.RunUntil(() => triangle.Toy_3.activeSelf, 4));
		Assert.False(triangle.Toy_1.activeSelf);
		// One second after Toy_3 shows, its fk04_piao01 clip must be playing.
		Run(1);
		Assert.True(plane.IsPlaying("fk04_piao01"));
		Assert.True(CardKit.RunUntil(() => triangle.Toy_4.activeSelf, 4));
		Assert.False(triangle.Toy_3.activeSelf);
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("fk04_tian01"), 3.5f));
		Assert.True(CardKit.RunUntil(() => !triangle.Toy_4.activeSelf, 3.5f));
		// Five story clips, 5, 6, 7, 10, 8, before the end clip.
		AssertEnds(10, 5, 6, 7, 10, 8);
	}

	[Fact]
	public void TriangleARPlayAgainMidStoryStopsTheToysAndPutsTheCameraBack()
	{
		Animation anim;
		GameObject tap;
		TriangleAR triangle = Triangle(out anim, out tap);

		SkipAndTap(triangle, triangle.Click, tap);
		// Waits up to 12 s for Toy_3 and then plays again; Toy_4 turning on later would mean the
		// old story went on.
		Assert.True(CardKit.RunUntil(() => triangle.Toy_3.activeSelf, 12));
		PlayAgainMidStory(triangle, triangle.FixdedPosition.transform, () => triangle.Toy_4.activeSelf);
	}

	static WatermeionPeelAR Watermelon(out Animation anim, out GameObject tap)
	{
		GameObject card = HostScene.Card("WatermeionPeelAR");
		anim = CardKit.Anim(card, 2, "fk09_eat01", "fk09_sit01", "fk09_give01", "fk09_look01", "fk09_jianqi", "fk09_dingzainaodaishang", "fk09_run01", "fk09_jizaiyiqi01");
		CardKit.Anim(HostScene.Child(card.transform, "tianxinmao"), 2, "fk09_jianlaji");
		Effect(card.transform, "Star2");
		Effect(card.transform, "yan");
		tap = HostScene.Tappable(card.transform, "zhuxiaopang_01", Vector3.zero);
		WatermeionPeelAR watermelon = CardKit.Fill(card.AddComponent<WatermeionPeelAR>());
		card.SetActive(true);
		return watermelon;
	}

	[Fact]
	public void WatermeionPeelARPicksUpTheRubbishThenRainsAndEnds()
	{
		Animation anim;
		GameObject tap;
		WatermeionPeelAR watermelon = Watermelon(out anim, out tap);
		// tianxinmao's own Animation, checked for fk09_jianlaji.
		Animation cat = watermelon.tianxinmao.GetComponent<Animation>();

		// playVoice0 within 5 s, and xiguapi is already shown during the intro.
		Assert.True(CardKit.RunUntil(() => CardKit.heard.Contains("playVoice0"), 5));
		Assert.True(watermelon.xiguapi.activeSelf);
		SkipAndTap(watermelon, watermelon.Click, tap);
		Assert.True(CardKit.RunUntil(() => watermelon.tianxinmao.activeSelf, 4.5f));
		// fk09_jianlaji must not start together with tianxinmao, only within 1.2 s after it.
		Assert.False(cat.IsPlaying("fk09_jianlaji"));
		Assert.True(CardKit.RunUntil(() => cat.IsPlaying("fk09_jianlaji"), 1.2f));
		Assert.True(CardKit.RunUntil(() => !watermelon.tianxinmao.activeSelf, 5.5f));
		Assert.True(CardKit.RunUntil(() => watermelon.rain.activeSelf, 4.5f));
		Assert.True(CardKit.RunUntil(() => watermelon.suliaodai.activeSelf && anim.IsPlaying("fk09_jianqi"), 2.5f));
		Assert.True(CardKit.RunUntil(() => anim.IsPlaying("fk09_run01"), 5));
		Assert.True(CardKit.RunUntil(() => watermelon.lubiao1.activeSelf, 14));
		// rain must be off by the time lubiao1 shows.
		Assert.False(watermelon.rain.activeSelf);
		AssertEnds(9, 5, 6, 11, 7);
	}

	[Fact]
	public void WatermeionPeelARPlayAgainMidStoryStopsTheRainAndPutsTheCameraBack()
	{
		Animation anim;
		GameObject tap;
		WatermeionPeelAR watermelon = Watermelon(out anim, out tap);

		SkipAndTap(watermelon, watermelon.Click, tap);
		Assert.True(CardKit.RunUntil(() => watermelon.tianxinmao.activeSelf, 4.5f));
		// rain turning on after the reset would mean the old run went on.
		PlayAgainMidStory(watermelon, watermelon.FixdedPosition.transform, () => watermelon.rain.activeSelf);
	}
}
