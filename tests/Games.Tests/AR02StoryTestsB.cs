/*
 * Eight xUnit facts each build one AR02_09..16 card: named children and tappables under the card,
 * then the card's component, filled by CardKit.Fill, then a run through the shared Play helper.
 * Play activates the card, waits for ProgressBar(true), calls Skill, checks the reply clip and the
 * ring, taps the character, and times how long the story takes to send ReGame(true). All waiting
 * goes through RunUntil, which steps frames of 1/30 s, so every wait is a cap rather than a fixed
 * delay. After Play, each fact checks which objects the card leaves shown, hidden, moved or
 * textured at its end.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The AR02_09..16 story cards run as the app runs them: intro and question until the recording
/// opens, the skip button, the reply, a tap on the character, the story to its end.
/// </summary>
public class AR02StoryTestsB
{
	/// <summary>
	/// Looked up by name on every read and taken as the first AudioSource on ARVoice, the one Play
	/// compares with the card's clips.
	/// </summary>
	static AudioSource Voice
	{
		get { return GameObject.Find("ARVoice").GetComponents<AudioSource>()[0]; }
	}

	/// <summary>
	/// Wakes the built card and runs the recording pattern: skip once the recording bar shows,
	/// the reply, the ring, the tap; the story must then take about storySeconds to ReGame(true)
	/// and end on the clip clips[end].
	/// </summary>
	static void Play(AppUI ui, ARLogicBase story, GameObject ring, AudioClip[] clips, GameObject character, float storySeconds, int end)
	{
		// Activation comes after the test has built the children and filled the fields, so the
		// card's start-up runs on the finished scene.
		story.gameObject.SetActive(true);
		// The 40 s cap covers the intro and the question; if the recording bar never opens in that
		// time, the fact fails here.
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 40));
		// Skill is called as the skip button would call it; no frame runs between it and the next
		// two checks, so the call itself must close the bar and start the reply.
		story.Skill();
		Assert.Contains("ProgressBar(false)", ui.messages);
		Assert.Same(clips[1], Voice.clip);
		// The ring must show within the reply's length plus one second; with a 2 s clip made at
		// Fill's default length, that is 3 s.
		Assert.True(CardKit.RunUntil(() => ring.activeSelf, clips[1].length + 1));
		// The story may not end before the character is tapped.
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		HostScene.Tap(character);
		// The tap must hide the ring at once, before another frame runs.
		Assert.False(ring.activeSelf);
		float tapped = Time.time;
		// The wait is capped at storySeconds + 2, and the end must then fall within one second of
		// storySeconds; for 17 the cap is 19 s and the accepted span is 16 to 18 s after the tap.
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), storySeconds + 2));
		Assert.InRange(Time.time - tapped, storySeconds - 1, storySeconds + 1);
		// At ReGame(true), clips[end] must be the voice's clip and still playing.
		Assert.Same(clips[end], Voice.clip);
		Assert.True(Voice.isPlaying);
	}

	/// <summary>
	/// Creates each path under t and drops the result, for objects that only need to exist.
	/// </summary>
	static void Kids(Transform t, params string[] paths)
	{
		foreach (string path in paths)
			HostScene.Child(t, path);
	}

	[Fact]
	public void TheBabyIsLostEndsWithTheKiteUp()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_09TheBabyIsLost");
		Transform t = card.transform;
		// The Animation goes on fk13_tumeimei, the parent made for the Hedra01 path; the last
		// check expects that parent hidden.
		HostScene.Child(t, "fk13_tumeimei/Hedra01").transform.parent.gameObject.AddComponent<Animation>();
		HostScene.Child(t, "fk02_09_tianxinmao");
		GameObject kite = HostScene.Child(t, "fk02_09_tumeimei/fk02_09_fengzheng");
		HostScene.Child(t, "fk02_09_tumeimei/fk02_09_weijin01");
		HostScene.Child(t, "fk02_09_tumeimei/fk02_09_weijin02");
		HostScene.Child(t, "pic");
		GameObject bunny = HostScene.Tappable(t, "tumeimei_01", Vector3.zero);
		// Ten slots in each array, so clips[7] exists.
		AR02_09TheBabyIsLost story = CardKit.Fill(card.AddComponent<AR02_09TheBabyIsLost>(), 10);
		Play(ui, story, story.Ring, story.clips, bunny, 17, 7);
		// activeInHierarchy: the kite and every object above it must be on.
		Assert.True(kite.activeInHierarchy);
		Assert.False(t.Find("fk13_tumeimei").gameObject.activeSelf);
	}

	[Fact]
	public void TheMomEndsOnTheFoodsAndPutsTheAnchorBack()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_10TheMom");
		Transform t = card.transform;
		HostScene.Child(t, "fk02_10").AddComponent<Animator>();
		// A renderer on pic lets the checks read the material the card leaves on it and whether
		// pic is shown.
		MeshRenderer pic = HostScene.Child(t, "pic").AddComponent<MeshRenderer>();
		GameObject cat = HostScene.Tappable(t, "miaoxiaomei_01", Vector3.zero);
		AR02_10TheMom story = CardKit.Fill(card.AddComponent<AR02_10TheMom>(), 10);
		// 26 s from the tap to the end, closing on clips[6].
		Play(ui, story, story.Ring, story.clips, cat, 26, 6);
		Assert.True(story.foods[0].activeSelf);
		Assert.Same(story.mat[0], pic.material);
		Assert.False(pic.gameObject.activeSelf);
		// FixdedPosition sits two levels above the card; after the story, its local position must
		// be back at zero.
		Assert.Equal(Vector3.zero, t.parent.parent.Find("FixdedPosition").localPosition);
	}

	[Fact]
	public void BirthdayEndsOnTheMusicBox()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_11Birthday");
		Transform t = card.transform;
		HostScene.Child(t, "fk02_11").AddComponent<Animator>();
		Kids(t, "fk02_11/fk02_11_01", "fk02_11/huabi_01", "fk02_11/clound_02", "fk02_11_bayinhe", "fk02_11_zhongbiao");
		GameObject box = HostScene.Tappable(t, "Box001", Vector3.zero);
		AR02_11Birthday story = CardKit.Fill(card.AddComponent<AR02_11Birthday>(), 10);
		Play(ui, story, story.Ring, story.clips, box, 16, 6);
		Assert.True(t.Find("fk02_11_bayinhe").gameObject.activeSelf);
		Assert.False(t.Find("fk02_11").gameObject.activeSelf);
	}

	[Fact]
	public void GrandFatherCrutchDrawsTheWallThenEndsOnTheCup()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_12GrandFatherCrutch");
		Transform t = card.transform;
		GameObject shapi = HostScene.Child(t, "fk02_12_shapi01");
		shapi.AddComponent<Animator>();
		Kids(shapi.transform, "fk02_12_zhi01", "fk02_12_zhi02", "fk02_12_zhibei", "fk02_12_zhichuan");
		HostScene.Child(t, "fk02_01").AddComponent<Animation>();
		Kids(t, "fk02_01/effect", "effectPos", "pic");
		GameObject boy = HostScene.Tappable(t, "shaxiaopi_01", Vector3.zero);
		AR02_12GrandFatherCrutch story = CardKit.Fill(card.AddComponent<AR02_12GrandFatherCrutch>(), 10);
		Play(ui, story, story.Ring, story.clips, boy, 20.5f, 6);
		// xUnit compares at one decimal place, so y must round to 180.0.
		Assert.Equal(180, t.Find("fk02_01").eulerAngles.y, 1);
		Assert.False(story.huabi.activeSelf);
		Assert.True(shapi.transform.Find("fk02_12_zhibei").gameObject.activeSelf);
		Assert.False(t.Find("fk02_01").gameObject.activeSelf);
		// ResetAll must bring fk02_01 back to its local origin.
		story.ResetAll();
		Assert.Equal(Vector3.zero, t.Find("fk02_01").localPosition);
	}

	[Fact]
	public void BeautifulPatternEndsOnThePicture()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_13beautifulpattern");
		Transform t = card.transform;
		MeshRenderer pic = HostScene.Child(t, "pic").AddComponent<MeshRenderer>();
		HostScene.Child(t, "fk02_13").AddComponent<Animator>();
		Kids(t, "fk02_13/fk02_13_gu", "fk02_13/fk02_13_guchui01", "fk02_13/fk02_13_guchui02", "fk02_13/fk02_13_men", "fk02_13/xigua_01", "fk02_13/guapi_01");
		GameObject pig = HostScene.Tappable(t, "zhuxiaopang_01", Vector3.zero);
		// Twelve slots, so clips[8] and mat[1] exist.
		AR02_13BeautifulPattern story = CardKit.Fill(card.AddComponent<AR02_13BeautifulPattern>(), 12);
		Play(ui, story, story.Ring, story.clips, pig, 19, 8);
		Assert.True(pic.gameObject.activeSelf);
		Assert.Same(story.mat[1], pic.material);
		Assert.False(t.Find("fk02_13/fk02_13_men").gameObject.activeSelf);
	}

	[Fact]
	public void GreatMethodEndsOnTheGrownTree()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_14GreatMethod");
		Transform t = card.transform;
		HostScene.Child(t, "fk13_tumeimei").AddComponent<Animation>();
		HostScene.Child(t, "fk02_14_00").AddComponent<Animator>();
		Kids(t, "fk13_tumeimei/Hedra01", "fk02_14_00/fk02_14_wawa", "fk02_14_00/fk02_14_kouzichuan");
		Transform tree = HostScene.Child(t, "fk02_14_tree").transform;
		GameObject bunny = HostScene.Tappable(t, "tumeimei_01", Vector3.zero);
		AR02_14GreatMethod story = CardKit.Fill(card.AddComponent<AR02_14GreatMethod>(), 10);
		Play(ui, story, story.Ring, story.clips, bunny, 17.4f, 6);
		Assert.True(tree.gameObject.activeSelf);
		// Compared at three decimal places, so x must round to 11.000.
		Assert.Equal(11, tree.localScale.x, 3);
		Assert.False(t.Find("fk02_14_00").gameObject.activeSelf);
	}

	[Fact]
	public void TheDreamInArtGalleryEndsOnThePicture()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_15TheDreamInArtGallery");
		Transform t = card.transform;
		HostScene.Child(t, "fk02_01").AddComponent<Animation>();
		Kids(t, "fk02_01/effect", "fk02_01/effectPos");
		MeshRenderer pic = HostScene.Child(t, "pic").AddComponent<MeshRenderer>();
		Kids(t, "fk02_bird", "fk02_guaishou");
		GameObject boy = HostScene.Tappable(t, "shaxiaopi_01", Vector3.zero);
		AR02_15TheDreamInArtGallery story = CardKit.Fill(card.AddComponent<AR02_15TheDreamInArtGallery>(), 10);
		Play(ui, story, story.Ring, story.clips, boy, 16, 6);
		Assert.False(story.huabi.activeSelf);
		Assert.True(pic.gameObject.activeSelf);
		Assert.Same(story.mat[1], pic.material);
		Assert.False(t.Find("fk02_bird").gameObject.activeSelf);
	}

	[Fact]
	public void MysteryWaterEndsOnTheTree()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_16MysteryWater");
		Transform t = card.transform;
		HostScene.Child(t, "fk02_08_maikehou").AddComponent<Animator>();
		Kids(t, "fk02_08_maikehou/huabi_01", "fk02_08_maikehou/clound_02", "fk02_16_fish", "fk02_16_konglong", "fk02_16_tree");
		// A renderer on the paper and a particle system on BulkGrey let the last checks read the
		// material and whether the dust plays.
		MeshRenderer paper = HostScene.Child(t, "fk02_16/fk02_16_zhi").AddComponent<MeshRenderer>();
		ParticleSystem dust = HostScene.Child(t, "BulkGrey").AddComponent<ParticleSystem>();
		GameObject box = HostScene.Tappable(t, "Box001", Vector3.zero);
		AR02_16MysteryWater story = CardKit.Fill(card.AddComponent<AR02_16MysteryWater>(), 10);
		Play(ui, story, story.Ring, story.clips, box, 19, 6);
		Assert.True(t.Find("fk02_16_tree").gameObject.activeSelf);
		Assert.False(t.Find("fk02_16_fish").gameObject.activeSelf);
		Assert.Same(story.mat[2], paper.material);
		Assert.True(dust.isPlaying);
	}
}
