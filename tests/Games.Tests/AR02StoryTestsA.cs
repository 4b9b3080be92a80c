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
	/// <summary>The host scene, then the card with the children build makes and the rest filled.</summary>
	internal static T Open<T>(out AppUI ui, Action<Transform> build) where T : ARLogicBase
	{
		ui = HostScene.Build();
		CardKit.Listen();
		GameObject go = HostScene.Card(typeof(T).Name);
		build(go.transform);
		// Activation comes last, so the card is switched on only after build has added its
		// children and Fill has set it up. build runs at once, which is why callers can read
		// locals it assigns as soon as Open returns.
		T card = CardKit.Fill(go.AddComponent<T>());
		go.SetActive(true);
		return card;
	}

	/// <summary>Waits for the recording bar, presses skip, and waits for the reply to end (ring shown).</summary>
	internal static void Answer(AppUI ui, ARLogicBase card, GameObject ring)
	{
		// RunUntil gives false when the condition is not met within the limit, so a card that
		// never shows the recording bar within 30 s fails here rather than hanging.
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 30));
		card.Skill();
		Assert.True(CardKit.RunUntil(() => ring.activeSelf, 10));
	}

	/// <summary>The last tap: nothing has ended before it, ReGame(true) comes within max s after.</summary>
	internal static void LastTap(AppUI ui, GameObject target, float max)
	{
		// Checked before the tap, so the ReGame(true) awaited below can only come from this tap.
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		HostScene.Tap(target);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), max));
		// ReGame(true) must also be the last message, so nothing is sent to the app after the game
		// ends.
		Assert.Equal("ReGame(true)", ui.messages[ui.messages.Count - 1]);
		Assert.Empty(CardKit.errors);
	}

	/// <summary>
	/// Adds n empty children named part0 up to part(n-1); with n = 14 that is part0 to part13.
	/// </summary>
	static void Children(Transform parent, int n)
	{
		for (int i = 0; i < n; i++)
			HostScene.Child(parent, "part" + i);
	}

	static Vector3 X(float x) { return new Vector3(x, 0, 0); }

	[Fact]
	public void OutingStory_TheSheepThePhoneAndTheWatchLeadToTheMap()
	{
		// These are set inside the build lambda, which runs within Open, so they are filled in
		// before the first tap.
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
		// After 1.1 s of play the card must sit at local height 0 with a y scale of 1, compared to
		// four decimal places.
		Engine.Run(1.1f);
		Assert.Equal(0, card.transform.localPosition.y, 4);
		Assert.Equal(1, card.transform.localScale.y, 4);
		Answer(ui, card, card.Rings[0]);
		HostScene.Tap(sheep);
		// Each ring in turn marks that the story is ready for the next tap: ring 0 after the
		// reply, ring 1 after the sheep, ring 2 after the phone.
		Assert.True(CardKit.RunUntil(() => card.Rings[1].activeSelf, 20));
		HostScene.Tap(phone);
		Assert.True(CardKit.RunUntil(() => card.Rings[2].activeSelf, 20));
		LastTap(ui, watch, 6);
		// The whole list is compared in order, so a clip that is missing, extra or played out of
		// turn fails the test.
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips9", "clips5", "clips10", "clips6" }, CardKit.heard);
		Assert.True(card.transform.Find("fk02_01_shoubiao/map").gameObject.activeSelf);
	}

	[Fact]
	public void UnHappy_ThePigsTapBringsTheCakeTheRainbowAndTheRabbit()
	{
		GameObject pig = null;
		AR02_02UnHappy card = Open<AR02_02UnHappy>(out AppUI ui, t =>
		{
			Children(HostScene.Child(t, "fk01").AddComponent<Animation>().transform, 8);
			HostScene.Child(t, "dangao").AddComponent<Animator>();
			HostScene.Child(t, "caihong");
			HostScene.Child(t, "moshushi/fk02_02_tuzi");
			// moshushi already exists here because Child, given a slash path, also made the parent
			// object.
			t.Find("moshushi").gameObject.AddComponent<Animator>();
			pig = HostScene.Tappable(t, "zhuxiaopang_01", X(0));
		});
		Answer(ui, card, card.Ring);
		LastTap(ui, pig, 40);
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips5", "clips6" }, CardKit.heard);
		Assert.True(card.cake0.activeSelf);
		// activeInHierarchy also needs moshushi and every object above it to be active, not only
		// the rabbit itself.
		Assert.True(card.transform.Find("moshushi/fk02_02_tuzi").gameObject.activeInHierarchy);
	}

	[Fact]
	public void LovelyFeces_TheCatsTapRunsTheMealToTheToilet()
	{
		GameObject cat = null;
		AR02_03LovelyFeces card = Open<AR02_03LovelyFeces>(out AppUI ui, t =>
		{
			GameObject mao = HostScene.Child(t, "tianxinmao");
			mao.AddComponent<Animator>();
			foreach (string n in new[] { "dangao", "matong", "shuibei", "shuiguo_00", "shuiguo_01", "shuiguo_02", "suannai", "zhuozi" })
				HostScene.Child(mao.transform, "fk02_03_" + n);
			HostScene.Child(t, "tianxinmaochuchang").AddComponent<Animator>();
			HostScene.Child(t, "pic");
			HostScene.Child(t, "xijun").AddComponent<Animator>();
			cat = HostScene.Tappable(t, "miaoxiaomei_01", X(0));
		});
		Answer(ui, card, card.Ring);
		LastTap(ui, cat, 55);
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips5", "clips9", "clips7" }, CardKit.heard);
		Assert.True(card.transform.Find("tianxinmao/fk02_03_matong").gameObject.activeInHierarchy);
	}

	static AR02_04WhatIsLove Love(out AppUI ui, out GameObject boy)
	{
		// A lambda cannot capture an out parameter, so the tappable goes through this local and is
		// copied to boy after Open.
		GameObject tap = null;
		AR02_04WhatIsLove card = Open<AR02_04WhatIsLove>(out ui, t =>
		{
			HostScene.Child(t, "fk02_01/effect");
			t.Find("fk02_01").gameObject.AddComponent<Animation>();
			// effectPos is not parented to the card; it stands alone at (3, 0, 10).
			new GameObject("effectPos").transform.position = new Vector3(3, 0, 10);
			HostScene.Child(t, "pic").AddComponent<MeshRenderer>();
			tap = HostScene.Tappable(t, "shaxiaopi_01", X(0));
		});
		boy = tap;
		return card;
	}

	[Fact]
	public void WhatIsLove_TheWallIsDrawnThenTheTapShowsThreePictures()
	{
		AR02_04WhatIsLove card = Love(out AppUI ui, out GameObject boy);
		bool wall = false;
		// wall |= latches: once the wall has been seen active, the condition stays true even if
		// the wall is hidden again on a later check.
		Assert.True(CardKit.RunUntil(() => wall |= card.TheGreatWall.activeSelf, 10));
		Answer(ui, card, card.Ring);
		LastTap(ui, boy, 25);
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips5", "clips7" }, CardKit.heard);
		// Assert.Same needs the very object in card.mat[2], not a copy with the same properties.
		Assert.Same(card.mat[2], card.transform.Find("pic").GetComponent<Renderer>().material);
	}

	[Fact]
	public void WhatIsLove_ResetAllDuringTheRecordingPutsTheBoyBackOnTheCardAndDropsItsTimers()
	{
		AR02_04WhatIsLove card = Love(out AppUI ui, out _);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 30));
		card.ResetAll();
		Assert.Equal(Vector3.zero, card.transform.Find("fk02_01").localPosition);
		// A condition that is never true just runs the game for the full 35 s.
		CardKit.RunUntil(() => false, 35);
		// Exactly two recording bars are expected, one before ResetAll and one after it.
		Assert.Equal(2, ui.messages.FindAll(m => m == "ProgressBar(true)").Count);
		Assert.DoesNotContain("Skill2(true)", ui.messages);
	}

	[Fact]
	public void Moon_TheWolfsTapShowsTheTreeAndTheBabiesGrowingUp()
	{
		GameObject wolf = null;
		AR02_05Moon card = Open<AR02_05Moon>(out AppUI ui, t =>
		{
			HostScene.Child(t, "pic");
			Children(HostScene.Child(t, "fk12_01").AddComponent<Animation>().transform, 3);
			foreach (string n in new[] { "bady01", "bady01_paxin", "bady02", "boy01" })
				HostScene.Child(t, "fk02_05_" + n).AddComponent<Animator>();
			// Two materials, so materials[1] exists. A new Material starts white in this engine,
			// so the check below shows the card recoloured it.
			HostScene.Child(t, "Tree_01").AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
			HostScene.Child(t, "leaf_05_01");
			wolf = HostScene.Tappable(t, "daweilang_01", X(0));
		});
		Answer(ui, card, card.Ring);
		LastTap(ui, wolf, 25);
		Assert.Equal(new[] { "clips1", "clips2", "clips4", "clips5", "clips6", "clips7" }, CardKit.heard);
		Assert.True(card.transform.Find("fk02_05_boy01").gameObject.activeSelf);
		Assert.NotEqual(Color.white, card.transform.Find("Tree_01").GetComponent<Renderer>().materials[1].color);
	}

	static AR02_06MysteryGift Gift(out AppUI ui, out GameObject sheep, out GameObject scope)
	{
		GameObject tap = null, look = null;
		AR02_06MysteryGift card = Open<AR02_06MysteryGift>(out ui, t =>
		{
			Children(HostScene.Child(t, "fk07_01").AddComponent<Animation>().transform, 14);
			HostScene.Child(t, "pic").AddComponent<MeshRenderer>();
			tap = HostScene.Tappable(t, "juanjuanyang_01", X(0));
			look = HostScene.Tappable(t, "fk02_06_wangyuanjing", X(2));
		});
		sheep = tap;
		scope = look;
		return card;
	}

	[Fact]
	public void MysteryGift_ThreeLooksThroughTheTelescopeShowThreePictures()
	{
		AR02_06MysteryGift card = Gift(out AppUI ui, out GameObject sheep, out GameObject scope);
		Answer(ui, card, card.Rings[0]);
		HostScene.Tap(sheep);
		// Two looks happen here, each once ring 1 shows; the third look is the last tap, which
		// gets only 3 s to end the game.
		for (int i = 0; i < 2; i++)
		{
			Assert.True(CardKit.RunUntil(() => card.Rings[1].activeSelf, 12));
			HostScene.Tap(scope);
		}
		Assert.True(CardKit.RunUntil(() => card.Rings[1].activeSelf, 12));
		LastTap(ui, scope, 3);
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips5", "clips9" }, CardKit.heard);
		Assert.Same(card.mats[2], card.transform.Find("pic").GetComponent<Renderer>().material);
	}

	[Fact]
	public void MysteryGift_ResetAllRightAfterTheTapStopsTheTelescopeStep()
	{
		AR02_06MysteryGift card = Gift(out AppUI ui, out GameObject sheep, out _);
		Answer(ui, card, card.Rings[0]);
		HostScene.Tap(sheep);
		card.ResetAll();
		Assert.True(CardKit.RunUntil(() => ui.messages.FindAll(m => m == "ProgressBar(true)").Count == 2, 20));
		// clips0 plays again after ResetAll, and no clip from the telescope step is heard.
		Assert.Equal(new[] { "clips0", "clips1", "clips0" }, CardKit.heard);
		Assert.False(card.Rings[1].activeSelf);
		// FixdedPosition is looked up two levels above the card, on its parent's parent, and must
		// be back at the origin.
		Assert.Equal(Vector3.zero, card.transform.parent.parent.Find("FixdedPosition").localPosition);
	}

	/// <summary>AR02_07's scene; the recording pattern's cases run on it too.</summary>
	internal static AR02_07IFindYou FindYou(out AppUI ui, out GameObject wolf)
	{
		GameObject tap = null;
		AR02_07IFindYou card = Open<AR02_07IFindYou>(out ui, t =>
		{
			Children(HostScene.Child(t, "fk12_01").AddComponent<Animation>().transform, 3);
			HostScene.Child(t, "fk02_07/fk02_07_oldman");
			t.Find("fk02_07").gameObject.AddComponent<Animator>();
			HostScene.Child(t, "pic");
			tap = HostScene.Tappable(t, "daweilang_01", X(0));
		});
		wolf = tap;
		return card;
	}

	[Fact]
	public void IFindYou_TheWolfsTapFindsTheOldMansClothes()
	{
		AR02_07IFindYou card = FindYou(out AppUI ui, out GameObject wolf);
		Answer(ui, card, card.Ring);
		LastTap(ui, wolf, 20);
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips5", "clips6" }, CardKit.heard);
		Assert.True(card.transform.Find("fk02_07/fk02_07_oldman").gameObject.activeInHierarchy);
		Assert.False(card.toys[0].activeSelf);
	}

	[Fact]
	public void IFindYou_ResetAllDuringTheReplyShowsNoRingBeforeTheNextAnswer()
	{
		AR02_07IFindYou card = FindYou(out AppUI ui, out _);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 30));
		// Skill and ResetAll come with no time between them, so the reset lands as the reply
		// starts.
		card.Skill();
		card.ResetAll();
		Assert.True(CardKit.RunUntil(() => ui.messages.FindAll(m => m == "ProgressBar(true)").Count == 2, 20));
		// The ring that the reply would show stays hidden once the next recording bar is up.
		Assert.False(card.Ring.activeSelf);
	}

	[Fact]
	public void AntKingdom_TheBoxsTapShowsTheCarTheMedicineAndTheSun()
	{
		GameObject box = null;
		AR02_08AntKingdom card = Open<AR02_08AntKingdom>(out AppUI ui, t =>
		{
			HostScene.Child(t, "fk02_08_maikehou/huabi_01");
			HostScene.Child(t, "fk02_08_maikehou/clound_02");
			t.Find("fk02_08_maikehou").gameObject.AddComponent<Animator>();
			HostScene.Child(t, "car");
			// startSize starts at 2, so the check at the end shows that it is 1 once the game is
			// over.
			HostScene.Child(t, "sun").AddComponent<ParticleSystem>().startSize = 2;
			HostScene.Child(t, "medicine");
			box = HostScene.Tappable(t, "Box001", X(0));
		});
		Answer(ui, card, card.Ring);
		LastTap(ui, box, 30);
		Assert.Equal(new[] { "clips0", "clips1", "clips3", "clips4", "clips5", "clips6" }, CardKit.heard);
		Assert.Equal(1, card.transform.Find("sun").GetComponent<ParticleSystem>().startSize);
		Assert.True(card.transform.Find("sun").gameObject.activeSelf);
	}
}
