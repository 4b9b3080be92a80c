/*
 * Facts for cards that play their story on AudioSources of their own, each built through Load: the
 * card object, scene children from the scene callback, the component, test-chosen fields, Fill for
 * the rest, then activation. xUnit makes a new instance for each fact, so the ui field builds a
 * fresh scene for every fact, and Dispose clears the movie table that Movie writes. Heard names
 * the clip a given source of the card is playing, and LastTapEnds checks that no ending was sent
 * before the final tap and that ReGame(true) comes within a cap after it. The reset facts check
 * that ResetAll stops timers, walks and clips left from the cut round.
 */
using System;
using System.IO;
using EasyAR;
using UnityEngine;
using Xunit;

/// <summary>Cards that play their story on AudioSources of their own, run as the app runs them.</summary>
public class OwnSoundCardTestsA : IDisposable
{
	/// <summary>
	/// Runs once per fact, because xUnit creates a new instance of the class for each fact.
	/// </summary>
	AppUI ui = HostScene.Build();

	/// <summary>
	/// Runs after each fact, so a movie table written by Movie does not reach the next test.
	/// </summary>
	public void Dispose() { GetMovieData.Jsoncontent = null; }

	/// <summary>Builds the card on its page: scene objects, fields set here, the rest filled; then loads it.</summary>
	static T Load<T>(string name, Action<Transform> scene, Action<T> fields = null) where T : MonoBehaviour
	{
		GameObject go = HostScene.Card(name);
		scene(go.transform);
		// The scene is built before the component is added, and fields come before Fill, which
		// fills only unset fields, so the test's own objects are kept.
		T card = go.AddComponent<T>();
		fields?.Invoke(card);
		CardKit.Fill(card);
		// Activation comes last, so the card starts with every field in place.
		go.SetActive(true);
		return card;
	}

	/// <summary>
	/// A new child at path with one component C; the object is returned.
	/// </summary>
	static GameObject With<C>(Transform t, string path) where C : Component
	{
		GameObject go = HostScene.Child(t, path);
		go.AddComponent<C>();
		return go;
	}

	static string Heard(MonoBehaviour card, int source = 0)
	{
		// source picks among the card's own AudioSources in their component order; null means that
		// source is silent.
		AudioSource s = card.GetComponents<AudioSource>()[source];
		return s.isPlaying ? s.clip.name : null;
	}

	void LastTapEnds(GameObject last, float seconds)
	{
		// The story must not end before the last tap.
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		HostScene.Tap(last);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), seconds));
	}

	/// <summary>DangerAR on its page; place is the spot to tap.</summary>
	static DangerAR Danger(out GameObject place)
	{
		GameObject wolf = null, p = null;
		DangerAR card = Load<DangerAR>("DangerAR", t =>
		{
			With<Animator>(t, "tumeimei");
			// The wolf below and the place above, each with a zhishi_01 child, so taps on them hit
			// separate objects.
			wolf = HostScene.Tappable(t, "daweilang_01", new Vector3(0, -2, 0));
			wolf.AddComponent<Animator>();
			HostScene.Child(wolf.transform, "zhishi_01");
			p = HostScene.Tappable(t, "ClickPosition", new Vector3(0, 2, 0));
			HostScene.Child(p.transform, "zhishi_01");
		}, c => c.daweilang = wolf);
		place = p;
		return card;
	}

	[Fact]
	public void DangerAR_TheWolfTrippedByTheRopeEndsTheStory()
	{
		DangerAR card = Danger(out GameObject place);
		GameObject wolf = card.daweilang;
		// After 6.2 s, clickClip playing marks the card as waiting for the tap.
		Engine.Run(6.2f);
		Assert.Equal("clickClip", Heard(card));
		HostScene.Tap(place);
		Assert.True(wolf.activeSelf);
		Assert.Equal("danger03", Heard(card));
		LastTapEnds(wolf, 17);
		Assert.False(card.rope.activeSelf);
		Assert.Equal("againClip", Heard(card));
	}

	[Fact]
	public void DangerAR_ResetDuringTheWalkLeavesHerWhereSheStarted()
	{
		DangerAR card = Danger(out GameObject place);
		Engine.Run(6.2f);
		// Her position is taken before the walk starts.
		Vector3 home = card.tumeimei.transform.localPosition;
		HostScene.Tap(place);
		Engine.Run(3);
		card.ResetAll();
		Engine.Run(5);
		// Five seconds after the reset, she must be back where she began, not somewhere on the
		// walk.
		Assert.Equal(home, card.tumeimei.transform.localPosition);
	}

	[Fact]
	public void DangerAR_ASecondTapOnThePlaceStartsNoSecondWalk()
	{
		DangerAR card = Danger(out GameObject place);
		Engine.Run(6.2f);
		HostScene.Tap(place);
		Engine.Run(3);
		HostScene.Tap(place);
		Engine.Run(4.2f);
		// 7.2 s after the first tap, she must stand at (0, 0, 0.9), the end of one walk.
		Assert.Equal(new Vector3(0, 0, 0.9f), card.tumeimei.transform.localPosition);
	}

	[Fact]
	public void DryAR_ThreeTapsOnTheMachineEndTheStory()
	{
		GameObject machine = null;
		DryAR card = Load<DryAR>("DryAR", t =>
		{
			With<Animator>(t, "shapi");
			machine = HostScene.Tappable(t, "machine", Vector3.zero);
		});
		// Each round waits 5.1 s before the machine is tapped again; the third tap ends the story
		// within 11 s.
		Engine.Run(5.1f);
		Assert.True(card.zhishi.activeSelf);
		HostScene.Tap(machine);
		Assert.Equal("machineclip", Heard(card));
		Engine.Run(5.1f);
		HostScene.Tap(machine);
		Engine.Run(5.1f);
		Assert.True(card.water1.activeSelf);
		LastTapEnds(machine, 11);
		Assert.False(card.water1.activeSelf);
		// Source 1 carries againClip at the end, while machineclip played on source 0.
		Assert.Equal("againClip", Heard(card, 1));
	}

	[Fact]
	public void EarthQuakeAR_TappingTheHouseBringsTheQuakeAndTheEnd()
	{
		GameObject house = null;
		EarthQuakeAR card = Load<EarthQuakeAR>("EarthQuakeAR", t =>
		{
			for (int i = 1; i <= 3; i++)
				With<Animator>(t, "oldWoman" + i);
			house = HostScene.Tappable(t, "house_10_02", Vector3.zero);
		}, c => c.house2 = house);
		Engine.Run(2.1f);
		Assert.True(card.zhishi.activeSelf);
		Assert.Equal("background", Heard(card, 1));
		LastTapEnds(house, 14);
		Assert.False(house.activeSelf);
		Assert.True(card.ruins2.activeSelf);
		// The card uses at least three sources: speech on 0, background on 1, againClip on 2.
		Assert.Equal("againClip", Heard(card, 2));
	}

	static ElectricityAR Electricity()
	{
		GameObject lamp = null;
		return Load<ElectricityAR>("ElectricityAR", t =>
		{
			foreach (string r in new[] { "room", "sofa1", "sofa2", "sofa2_1", "footcloth", "toy1", "toy2", "table", "basketfall" })
				With<MeshRenderer>(t, r);
			for (int i = 0; i < 3; i++)
			{
				With<MeshRenderer>(t, "car/part" + i);
				With<MeshRenderer>(t, "juanjuanyang/part" + i);
			}
			With<Animator>(t, "car");
			With<Animator>(t, "juanjuanyang");
			lamp = HostScene.Tappable(t, "light_08_01", Vector3.zero);
		}, c => c.light = lamp);
	}

	[Fact]
	public void ElectricityAR_TappingTheLampBlacksOutTheRoomAndEnds()
	{
		ElectricityAR card = Electricity();
		GameObject lamp = card.light;
		Engine.Run(7.1f);
		Assert.True(card.zhishi.activeSelf);
		LastTapEnds(lamp, 23);
		Assert.False(lamp.activeSelf);
		Assert.True(card.tear.activeSelf);
		Assert.Equal("audClip3", Heard(card));
	}

	[Fact]
	public void ElectricityAR_AResetStopsTheOldLapAndTheBlackoutTimers()
	{
		ElectricityAR card = Electricity();
		GameObject lamp = card.light;
		Engine.Run(7.1f);
		HostScene.Tap(lamp);
		// 15 s after the tap, the tear is shown.
		Engine.Run(15);
		Assert.True(card.tear.activeSelf);
		card.ResetAll();
		// The reset turns looping off on source 0 at once.
		Assert.False(card.GetComponent<AudioSource>().loop);
		Engine.Run(8);
		HostScene.Tap(lamp);
		Engine.Run(1);
		card.ResetAll();
		// Two seconds on, a second lap left running would be driving the car towards z > 0.
		Engine.Run(2);
		// The car has to be behind z = 0 two seconds after the second reset.
		Assert.True(card.car.transform.localPosition.z < 0);
		// 21 s later the blackout timers from the cut rounds must not have fired: the car is on,
		// the tear off, and no ending was sent.
		Engine.Run(21);
		Assert.True(card.car.activeSelf);
		Assert.False(card.tear.activeSelf);
		Assert.DoesNotContain("ReGame(true)", ui.messages);
	}

	[Fact]
	public void EatSnacksAR_TheBowlThenSixSnacksEndInTears()
	{
		GameObject[] snacks = new GameObject[7];
		EatSnacksAR card = Load<EatSnacksAR>("EatSnacksAR", t =>
		{
			With<Animator>(t, "zhuxiaopang");
			for (int i = 0; i < 7; i++)
			{
				// Seven snacks in a row, x = i * 1.5 - 4.5, from -4.5 to 4.5; snacks[6] is the
				// bowl.
				snacks[i] = HostScene.Tappable(t, "snacks_09_0" + (i + 1), new Vector3(i * 1.5f - 4.5f, 0, 0));
				HostScene.Child(snacks[i].transform, "zhishi");
			}
		}, c =>
		{
			c.snacks1 = snacks[0]; c.snacks2 = snacks[1]; c.snacks3 = snacks[2];
			c.snacks4 = snacks[3]; c.snacks5 = snacks[4]; c.snacks6 = snacks[5]; c.snacks7 = snacks[6];
		});
		Engine.Frame(1f / 30);
		Assert.Equal("eatClip1", Heard(card));
		// The bowl's zhishi child must show once eatClip1 has ended.
		Assert.True(CardKit.RunUntil(() => Heard(card) == null, 3));
		Assert.True(snacks[6].transform.GetChild(0).gameObject.activeSelf);
		HostScene.Tap(snacks[6]);
		// The bowl hides on tap and goodClip plays on source 1.
		Assert.False(snacks[6].activeSelf);
		Assert.Equal("goodClip", Heard(card, 1));
		for (int i = 0; i < 5; i++)
			HostScene.Tap(snacks[i]);
		// Five snacks first; the sixth tap must end the story within 12 s.
		LastTapEnds(snacks[5], 12);
		Assert.True(card.yanlei.activeSelf);
		Assert.Equal("againClip", Heard(card, 1));
	}

	[Fact]
	public void EatSnacksAR_ABowlWithNoColliderOfItsOwnStartsTheRoundAndAResetStopsTheEating()
	{
		GameObject[] snacks = new GameObject[7];
		EatSnacksAR card = Load<EatSnacksAR>("EatSnacksAR", t =>
		{
			With<Animator>(t, "zhuxiaopang");
			for (int i = 0; i < 6; i++)
				HostScene.Child((snacks[i] = HostScene.Tappable(t, "snacks_09_0" + (i + 1), new Vector3(i * 1.5f - 4.5f, 0, 0))).transform, "zhishi");
			// The bowl has no collider of its own: Start gives it one.
			HostScene.Child((snacks[6] = HostScene.Child(t, "snacks_09_07")).transform, "zhishi");
			// The bowl is placed at 4.5, so the check after the reset can see it back there.
			snacks[6].transform.localPosition = new Vector3(4.5f, 0, 0);
		}, c =>
		{
			c.snacks1 = snacks[0]; c.snacks2 = snacks[1]; c.snacks3 = snacks[2];
			c.snacks4 = snacks[3]; c.snacks5 = snacks[4]; c.snacks6 = snacks[5]; c.snacks7 = snacks[6];
		});
		Engine.Frame(1f / 30);
		Assert.True(CardKit.RunUntil(() => Heard(card) == null, 3));
		HostScene.Tap(snacks[6]);
		Assert.False(snacks[6].activeSelf);
		// A snack is tapped and the reset follows in the same frame.
		HostScene.Tap(snacks[0]);
		card.ResetAll();
		Engine.Run(1.5f);
		Assert.True(snacks[6].activeSelf);
		// 1.5 s after the reset, the bowl is shown again and both objects are at their starting
		// places.
		Assert.Equal(new Vector3(4.5f, 0, 0), snacks[6].transform.localPosition);
		Assert.Equal(new Vector3(-4.5f, 0, 0), snacks[0].transform.localPosition);
	}

	/// <summary>DumpAR1 on its page; g[1] to g[9] are the pieces of garbage.</summary>
	static DumpAR1 Dump(GameObject[] g)
	{
		// A Canvas exists before the card starts; the sorting fact's last check finds
		// dumpImageRight with an Image under it.
		new GameObject("Canvas");
		return Load<DumpAR1>("DumpAR1", t =>
		{
			for (int i = 1; i <= 9; i++)
			{
				// Nine pieces at x = i - 5, from -4 to 4; child 0 is model and child 1 is marker,
				// the one the marked checks read.
				g[i] = HostScene.Tappable(t, "garbage" + i, new Vector3(i - 5, 0, 0));
				HostScene.Child(g[i].transform, "model");
				HostScene.Child(g[i].transform, "marker");
			}
			for (int i = 1; i <= 3; i++)
				With<MeshRenderer>(t, "garbagecan" + i);
		});
	}

	[Fact]
	public void DumpAR1_SortingTheGarbageIntoThreeBinsEndsTheStory()
	{
		GameObject[] g = new GameObject[10];
		DumpAR1 card = Dump(g);
		Engine.Frame(1f / 30);
		Assert.Equal("dumpAR01", Heard(card));
		// The marker on g[7] must show within 3 s of the start.
		Assert.True(CardKit.RunUntil(() => g[7].transform.GetChild(1).gameObject.activeSelf, 3));
		HostScene.Tap(g[7]);
		Assert.Equal("rightClip", Heard(card));
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpClip1", 6));
		// Taps in order are 7; then 6, 2, 3, 4, 8; then 5; then 1 and 9. Each group waits for the
		// next dumpClip before it starts.
		foreach (int i in new[] { 6, 2, 3, 4, 8 })
			HostScene.Tap(g[i]);
		Assert.Equal("otherClip", Heard(card));
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpClip2", 8));
		HostScene.Tap(g[5]);
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpClip3", 8));
		HostScene.Tap(g[1]);
		LastTapEnds(g[9], 10);
		Assert.False(g[9].activeSelf);
		Assert.Equal("againPlay", Heard(card));
		Assert.NotNull(GameObject.Find("Canvas").transform.Find("dumpImageRight").GetComponent<UnityEngine.UI.Image>());
	}

	[Fact]
	public void DumpAR1_AResetStopsTheClosingWaitAndThePieceInFlight()
	{
		GameObject[] g = new GameObject[10];
		DumpAR1 card = Dump(g);
		Func<bool> marked = () => g[7].transform.GetChild(1).gameObject.activeSelf;
		Engine.Frame(1f / 30);
		Assert.True(CardKit.RunUntil(marked, 3));
		HostScene.Tap(g[7]);
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpClip1", 6));
		foreach (int i in new[] { 6, 2, 3, 4, 8 })
			HostScene.Tap(g[i]);
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpClip2", 8));
		HostScene.Tap(g[5]);
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpClip3", 8));
		HostScene.Tap(g[1]);
		HostScene.Tap(g[9]);
		// dumpAR03 after the last piece marks the closing wait the reset then cuts.
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpAR03", 3));
		card.ResetAll();
		Assert.True(CardKit.RunUntil(marked, 3));
		HostScene.Tap(g[7]);
		Assert.True(CardKit.RunUntil(() => Heard(card) == "dumpClip1", 6));
		// g[6] is tapped and the reset follows before it lands.
		HostScene.Tap(g[6]);
		card.ResetAll();
		Engine.Run(2.5f);
		// 2.5 s later, g[6] must be shown again, clickClip must be playing, and no ending must
		// have been sent.
		Assert.True(g[6].activeSelf);
		Assert.Equal("clickClip", Heard(card));
		Assert.DoesNotContain("ReGame(true)", ui.messages);
	}

	/// <summary>The movie file the card opens, as the app keeps it, and its segments (ms).</summary>
	static void Movie(string file, params string[] segments)
	{
		Directory.CreateDirectory(Application.persistentDataPath + "/AR");
		// An empty movie file and a table with one 1000 ms entry per segment name, each starting
		// at 0: Movie("x.mp4", "a", "b") writes {"x.mp4":[{"name":"a",...},{"name":"b",...}]}.
		File.WriteAllText(Application.persistentDataPath + "/AR/" + file, "");
		GetMovieData.Jsoncontent = "{\"" + file + "\":[" + string.Join(",", Array.ConvertAll(segments,
			n => "{\"name\":\"" + n + "\",\"start\":\"0\",\"duration\":\"1000\"}")) + "]}";
	}

	/// <summary>CampAR on its page, with Zhu's exit to tap.</summary>
	static CampAR Camp(GameObject[] friends, out GameObject exit)
	{
		Movie("BS0112MK2016BIKL.mp4", "zhuxiaopang", "shapi", "tumeimei", "miaoxiaomei");
		string[] names = { "zhuxiaopang", "shaxiaopi", "tumeimei", "miaoxiaomei" };
		GameObject e = null;
		CampAR card = Load<CampAR>("CampAR", t =>
		{
			for (int i = 0; i < 4; i++)
				(friends[i] = HostScene.Tappable(t, names[i] + "_01", new Vector3(i * 2 - 3, 0, 0))).AddComponent<Animator>();
			With<VideoPlayerBaseBehaviour>(t, "CommonPlane");
			e = HostScene.Tappable(t, "ZhuExit", new Vector3(0, 2, 0));
		}, c =>
		{
			c.zhuxiaopang = friends[0]; c.shaxiaopi = friends[1]; c.tumeimei = friends[2]; c.miaoxiaomei = friends[3];
		});
		exit = e;
		return card;
	}

	[Fact]
	public void CampAR_EachOfTheFourFriendsTellsTheirPartThenTheEnd()
	{
		GameObject[] friends = new GameObject[4];
		CampAR card = Camp(friends, out _);
		GameObject plane = card.CommonPlane;
		Engine.Run(2.1f);
		Assert.Equal("clickClip", Heard(card));
		// 5.1 s in all before the first tap.
		Engine.Run(3);
		for (int i = 0; i < 3; i++)
		{
			HostScene.Tap(friends[i]);
			Assert.True(plane.activeSelf);
			// Each tap shows CommonPlane under the tapped friend and sets talk_01; the plane hides
			// within 3 s, after its 1000 ms segment.
			Assert.Same(friends[i].transform, plane.transform.parent);
			Assert.True(friends[i].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("talk_01"));
			Assert.True(CardKit.RunUntil(() => !plane.activeSelf, 3));
		}
		LastTapEnds(friends[3], 7);
		Assert.False(plane.activeSelf);
		Assert.Equal("againplay", Heard(card));
		// At the end, againplay plays on source 0 while bgClip keeps on source 1.
		Assert.Equal("bgClip", Heard(card, 1));
	}

	[Fact]
	public void CampAR_AClipLeftByItsExitStillCountsTowardTheEnd()
	{
		GameObject[] friends = new GameObject[4];
		CampAR card = Camp(friends, out GameObject exit);
		Engine.Run(5.1f);
		HostScene.Tap(friends[0]);
		// The exit is tapped while the first friend's clip plays, and it hides the plane at once.
		HostScene.Tap(exit);
		Assert.False(card.CommonPlane.activeSelf);
		for (int i = 1; i < 3; i++)
		{
			HostScene.Tap(friends[i]);
			Assert.True(CardKit.RunUntil(() => !card.CommonPlane.activeSelf, 3));
		}
		// The fourth tap still ends the story, so the first clip counted.
		LastTapEnds(friends[3], 7);
	}

	[Fact]
	public void CampAR_AClipCutByResetDoesNotCountInTheNewRound()
	{
		GameObject[] friends = new GameObject[4];
		CampAR card = Camp(friends, out GameObject exit);
		Engine.Run(5.1f);
		HostScene.Tap(friends[0]);
		// The first friend's clip is cut by the reset.
		card.ResetAll();
		Assert.False(card.CommonPlane.activeSelf);
		Engine.Run(5.1f);
		for (int i = 0; i < 3; i++)
		{
			HostScene.Tap(friends[i]);
			Assert.True(CardKit.RunUntil(() => !card.CommonPlane.activeSelf, 3));
		}
		HostScene.Tap(friends[3]);
		// After the three taps of the new round, the fourth tap plays its clip and the plane
		// shows.
		Assert.True(card.CommonPlane.activeSelf);
	}

	/// <summary>AR_5 on its page, Sel1 and Sel3 right.</summary>
	static AR_5 AR5(GameObject[] sel)
	{
		// Two segments, arin and arout, in AR_5_movie.mp4.
		Movie("AR_5_movie.mp4", "arin", "arout");
		return Load<AR_5>("AR_5", t =>
		{
			With<VideoPlayerBaseBehaviour>(t, "CommonPlane");
			HostScene.Tappable(t, "Story1", new Vector3(-2, 2, 0));
			HostScene.Tappable(t, "Story2", new Vector3(2, 2, 0));
			for (int i = 1; i <= 4; i++)
				HostScene.Child((sel[i] = HostScene.Tappable(t, "Sel" + i, new Vector3(i * 2 - 5, -2, 0))).transform, "Check");
			// Animations with 1 s clips under the names the card plays.
			CardKit.Anim(HostScene.Child(t, "Cat_Obj"), 1, "talk_01", "idel_01", "tuoju_01", "bianshen_01");
			CardKit.Anim(HostScene.Child(t, "Cat_Obj2"), 1, "bianshen_01", "bianshen_idel01");
		}, c =>
		{
			// ImageTarget is the card's grandparent, renamed to AR_5_movie_target.
			c.ImageTarget = c.transform.parent.parent.gameObject;
			c.ImageTarget.name = "AR_5_movie_target";
			// sel[1] and sel[3] are the right choices; the others are wrong.
			c.RightSel1 = sel[1]; c.RightSel2 = sel[3];
			c.Wrong1 = HostScene.Child(c.transform, "Line1/Wrong1");
			c.Wrong2 = HostScene.Child(c.transform, "Line2/Wrong2");
		});
	}

	[Fact]
	public void AR_5_TwoStoriesThenTwoRightChoicesTransformTheCat()
	{
		Light sun = new GameObject("Directional light").AddComponent<Light>();
		GameObject[] sel = new GameObject[5];
		AR_5 card = AR5(sel);
		card.OnGameShow();
		// OnGameShow turns the directional light off.
		Assert.False(sun.enabled);
		AudioSource voice = GameObject.Find("ARVoice").GetComponent<AudioSource>();
		Engine.Frame(1f / 30);
		Assert.Equal("clips0", voice.clip.name);
		Assert.True(CardKit.RunUntil(() => card.StoryClick1.activeSelf, 3));
		foreach (GameObject story in new[] { card.Story1, card.Story2 })
		{
			HostScene.Tap(story);
			Assert.True(card.CommonPlane.activeSelf);
			// Each story shows CommonPlane and hides it within 2 s.
			Assert.True(CardKit.RunUntil(() => !card.CommonPlane.activeSelf, 2));
		}
		// After both stories, QiaoSiPlane shows and clips1 plays.
		Assert.True(card.QiaoSiPlane.activeSelf);
		Assert.Equal("clips1", voice.clip.name);
		HostScene.Tap(sel[1]);
		// 0.6 s after the tap, the Check on the first right choice is shown.
		Engine.Run(0.6f);
		Assert.True(sel[1].transform.Find("Check").gameObject.activeSelf);
		LastTapEnds(sel[3], 20);
		Assert.False(card.Cat_Obj.activeSelf);
		Assert.True(card.Cat_Obj2.activeSelf);
		// At the end, Line1, Wrong1's parent, is scaled to zero and clips11 plays.
		Assert.Equal(Vector3.zero, card.Wrong1.transform.parent.localScale);
		Assert.Equal("clips11", voice.clip.name);
	}

	/// <summary>AR_5 once its story taps are open.</summary>
	static AR_5 Opened(AR_5 card)
	{
		Engine.Frame(1f / 30);
		Assert.True(CardKit.RunUntil(() => card.StoryClick1.activeSelf, 3));
		return card;
	}

	static void WatchStory(AR_5 card, GameObject story)
	{
		HostScene.Tap(story);
		Assert.True(CardKit.RunUntil(() => !card.CommonPlane.activeSelf, 2));
	}

	[Fact]
	public void AR_5_ResetDuringTheSecondStoryStopsItAndBringsBackTheLoop()
	{
		AR_5 card = Opened(AR5(new GameObject[5]));
		// The loop is ARVoice's second source.
		AudioSource loop = GameObject.Find("ARVoice").GetComponents<AudioSource>()[1];
		WatchStory(card, card.Story1);
		HostScene.Tap(card.Story2);
		// The loop stops while a story plays, and the reset must start it again at once.
		Assert.False(loop.isPlaying);
		card.ResetAll();
		Assert.True(loop.isPlaying);
		Engine.Run(1.5f);
		Assert.False(card.QiaoSiPlane.activeSelf);
	}

	[Fact]
	public void AR_5_ResetWhileTheCatWaitsToTransformStartsAFreshRound()
	{
		GameObject[] sel = new GameObject[5];
		AR_5 card = Opened(AR5(sel));
		AudioSource voice = GameObject.Find("ARVoice").GetComponent<AudioSource>();
		WatchStory(card, card.Story1);
		WatchStory(card, card.Story2);
		HostScene.Tap(sel[1]);
		Engine.Run(0.6f);
		HostScene.Tap(sel[3]);
		// clips8 marks the cat's wait before it transforms.
		Assert.True(CardKit.RunUntil(() => voice.clip.name == "clips8", 6));
		card.ResetAll();
		Assert.False(sel[1].transform.Find("Check").gameObject.activeSelf);
		Assert.False(sel[3].transform.Find("Check").gameObject.activeSelf);
		// 11 s after the reset, the cat is still untransformed.
		Engine.Run(11);
		Assert.True(card.Cat_Obj.activeSelf);
		Assert.False(card.Cat_Obj2.activeSelf);
	}

	[Fact]
	public void AR_5_AWrongChoiceTappedOnItsWayBackStillGoesHome()
	{
		GameObject[] sel = new GameObject[5];
		AR_5 card = Opened(AR5(sel));
		WatchStory(card, card.Story1);
		WatchStory(card, card.Story2);
		Vector3 home = sel[2].transform.localPosition;
		GameObject mark = sel[2].transform.GetChild(0).gameObject;
		HostScene.Tap(sel[2]);
		Engine.Run(0.7f);
		// The second tap lands 0.7 s after the first, while sel[2] is on its way back.
		HostScene.Tap(sel[2]);
		Engine.Run(1.5f);
		Assert.Equal(home, sel[2].transform.localPosition);
		// Child 0 is its Check, shown after the wrong choice.
		Assert.True(mark.activeSelf);
		HostScene.Tap(sel[2]);
		Engine.Run(0.6f);
		card.ResetAll();
		Engine.Run(1);
		Assert.Equal(home, sel[2].transform.localPosition);
		// After the reset mid-return, sel[2] is home and its mark is hidden.
		Assert.False(mark.activeSelf);
	}
}
