/*
 * Tests the cards' smaller scripts one at a time, each on bare GameObjects. The scripts covered
 * are walkers whose animation-event methods switch what taps do, movers and turns timed with
 * Engine.Run, and sound loading with per-channel playback. Also covered are a movie-segment lookup
 * and console logging. Each test builds the host scene, adds a script, runs simulated time, then
 * checks positions, rotations, active flags, animator states or log lines. Set writes private
 * fields by reflection where a script exposes none, and Logs captures Application log messages for
 * the span of one action.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The other parts that the cards hold: walkers, movers, effects, sound and movie data.</summary>
public class PartsTests
{
	static void Set(object o, string field, object value)
	{
		// Only non-public instance fields are searched. For a wrong name, GetField returns null
		// and SetValue then throws a NullReferenceException.
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);
	}

	/// <summary>What the console gets while run runs, as "Type message".</summary>
	static List<string> Logs(System.Action run)
	{
		List<string> logs = new List<string>();
		// Each entry is the LogType, then a space, then the message, for example "Log
		// OnBecameVisible" or "Error ...".
		Application.LogCallback log = (m, s, k) => logs.Add(k + " " + m);
		Application.logMessageReceived += log;
		// The finally removes the handler even when run throws (for example, a failed Assert
		// inside it), so later logs stop going into this list.
		try { run(); }
		finally { Application.logMessageReceived -= log; }
		return logs;
	}

	[Fact]
	public void DryEarthWalkerFetchesAndTheAnimationEventsSwitchWhatTapsDo()
	{
		HostScene.Build();
		// These statics are cleared first because they carry over between tests.
		DryEarthCtr.isOver_machine = DryEarthCtr.isStart_machine = DryEarthCtr.isForAni = false;
		GameObject card = HostScene.Card("DryEarth");
		Transform t = card.transform;
		HostScene.Child(t, "targetPoint1").transform.localPosition = new Vector3(2, 0, 0);
		HostScene.Child(t, "targetPoint2").transform.localPosition = new Vector3(2, 0, 2);
		GameObject walker = HostScene.Child(t, "shapi_Player");
		Animator walk = walker.AddComponent<Animator>();
		AudioSource talk = walker.AddComponent<AudioSource>();
		walker.AddComponent<CharacterController>();
		HostScene.Tappable(t, "ani_Machine", new Vector3(-2, 0, 2)).AddComponent<Animator>();
		card.AddComponent<AudioSource>().clip = HostScene.Clip("dianyixia", 2);
		DryEarthCtr dry = CardKit.Fill(card.AddComponent<DryEarthCtr>());
		DrinkAnimation drink = walker.AddComponent<DrinkAnimation>();
		// Both particle objects come from the filled card and are handed to DrinkAnimation by
		// reflection, so the card and the drink script switch the same objects.
		GameObject drinkFx = t.Find("particles_shapi").gameObject, machineFx = t.Find("particle_machine").gameObject;
		Set(drink, "particles_shapi", drinkFx);
		Set(drink, "particle_machine", machineFx);
		// The walker and the machine get the names the taps use only after Fill has run.
		walker.name = "shaxiaopi_01";
		GameObject machine = t.Find("ani_Machine").gameObject;
		machine.name = "machine";
		card.SetActive(true);
		Engine.Frame(1f / 30);
		Assert.Equal("Dryearth", talk.clip.name);
		Assert.True(talk.isPlaying);

		// The walker must reach (2, 0, 10), which is targetPoint1's local spot shifted 10 along z.
		// It must then play fetch_for and stand at (2, 0, 12), beside targetPoint2.
		Assert.True(CardKit.RunUntil(() => Vector3.Distance(walker.transform.position, new Vector3(2, 0, 10)) <= 0.1f, 3));
		Assert.True(CardKit.RunUntil(() => walk.GetCurrentAnimatorStateInfo(0).IsName("fetch_for"), 3));
		Assert.True(Vector3.Distance(walker.transform.position, new Vector3(2, 0, 12)) <= 0.1f);

		// The animation-event methods are called by hand in sequence. After each call, the asserts
		// check which particles show and whether talk plays.
		drink.StartMachineAni();
		Assert.True(machineFx.activeSelf && !drinkFx.activeSelf);
		Assert.True(card.GetComponent<AudioSource>().isPlaying);
		drink.StartPlaySound_Machine();
		Assert.True(talk.isPlaying);
		drink.StopPlaySound_Machine();
		Assert.False(talk.isPlaying);
		// While the machine runs, a walker tap keeps fetch_for. A machine tap starts the machine's
		// Take state and hides its particles.
		HostScene.Tap(walker);
		Assert.True(walk.GetCurrentAnimatorStateInfo(0).IsName("fetch_for"));
		HostScene.Tap(machine);
		Assert.True(machine.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Take"));
		Assert.False(machineFx.activeSelf);

		drink.OverMachineAni();
		drink.StartPlaySound_Drink();
		Assert.Equal("Drink", talk.clip.name);
		Assert.True(drinkFx.activeSelf && talk.isPlaying);
		// After the drink, a walker tap goes to fetch_01_ba and hides the drink particles. After
		// StartForAni, a tap returns to fetch_for and clears isForAni.
		HostScene.Tap(walker);
		Assert.True(walk.GetCurrentAnimatorStateInfo(0).IsName("fetch_01_ba"));
		Assert.False(drinkFx.activeSelf);
		drink.StartForAni();
		HostScene.Tap(walker);
		Assert.True(walk.GetCurrentAnimatorStateInfo(0).IsName("fetch_for"));
		Assert.False(DryEarthCtr.isForAni);
	}

	[Fact]
	public void PeopleWalkOutOnTheSeaTapAndBackOnTheHouseTapThenTheHouseShakes()
	{
		HostScene.Build();
		GameObject card = HostScene.Card("Travel");
		Transform t = card.transform;
		Animator[] folk = new Animator[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject one = HostScene.Child(t, "people/p" + i);
			folk[i] = one.AddComponent<Animator>();
			PeoplePosition back = one.AddComponent<PeoplePosition>();
			// Each person gets its own back spot (i, 0, 1) and a time of 3.
			back.backPosition = new Vector3(i, 0, 1);
			back.time = 3;
		}
		GameObject sea = HostScene.Tappable(t, "Sea", new Vector3(-2, 0, 0));
		GameObject house = HostScene.Tappable(t, "HouseCollider", new Vector3(2, 0, 0));
		PeopleMoveCtr ctr = CardKit.Fill(card.AddComponent<PeopleMoveCtr>());
		card.SetActive(true);
		Engine.Frame(1f / 30);
		GameObject flashing2 = t.Find("flashing2").gameObject;
		Assert.True(t.Find("flashing").gameObject.activeSelf && !flashing2.activeSelf);

		// The sea tap sets Walk on the first person and shows flashing2. After 5 s the group sits
		// at (0, 0.3, -1.6), the second person is not walking, and the clip is travel1.
		HostScene.Tap(sea);
		Assert.True(folk[0].GetBool("Walk") && flashing2.activeSelf);
		Engine.Run(5);
		Assert.Equal(new Vector3(0, 0.3f, -1.6f), ctr.people.localPosition);
		Assert.False(folk[1].GetBool("Walk"));
		AudioSource aud = card.GetComponent<AudioSource>();
		Assert.Equal("travel1", aud.clip.name);

		// The house tap walks the second person to its backPosition (1, 0, 1), hides flashing2 and
		// brings the group back to zero.
		HostScene.Tap(house);
		Assert.True(folk[1].GetBool("Walk") && !flashing2.activeSelf);
		Engine.Run(5);
		Assert.Equal(Vector3.zero, ctr.people.localPosition);
		Assert.Equal(new Vector3(1, 0, 1), folk[1].transform.localPosition);
		Assert.False(folk[1].GetBool("Walk"));
		Transform houseT = t.Find("house");
		// With the voice stopped, the house stays unrotated through 3.8 s. It is turned by 4.2 s,
		// with the AudioSource playing again.
		aud.Stop();
		Engine.Run(3.8f);
		Assert.Equal(Quaternion.identity, houseT.localRotation);
		Engine.Run(0.4f);
		Assert.NotEqual(Quaternion.identity, houseT.localRotation);
		Assert.True(aud.isPlaying);
	}

	[Fact]
	public void GetMovieDataFindsANamedSegmentInEitherMoviesDataOrGivesMinusOne()
	{
		GetMovieData data = new GetMovieData();
		int start, duration;
		// With no content, the assert only fixes start + duration at -2.
		GetMovieData.Jsoncontent = null;
		data.GetData("", "b.mp4", "arout", out start, out duration);
		Assert.Equal(-1, start + duration + 1);
		// The content is two JSON objects separated by a semicolon. A segment is found in either
		// one, start and duration are read from strings, and an unknown name gives (-1, -1).
		GetMovieData.Jsoncontent = "{\"a.mp4\":[{\"name\":\"arin\",\"start\":\"1000\",\"duration\":\"2500\"}]};"
			+ "{\"b.mp4\":[{\"name\":\"arin\",\"start\":\"0\",\"duration\":\"10\"},{\"name\":\"arout\",\"start\":\"7000\",\"duration\":\"300\"}]}";
		data.GetData("", "a.mp4", "arin", out start, out duration);
		Assert.Equal((1000, 2500), (start, duration));
		data.GetData("", "b.mp4", "arout", out start, out duration);
		Assert.Equal((7000, 300), (start, duration));
		data.GetData("", "b.mp4", "nothere", out start, out duration);
		Assert.Equal((-1, -1), (start, duration));
		// The static content is cleared so later tests see none.
		GetMovieData.Jsoncontent = null;
	}

	[Fact]
	public void SoundPreloadMgrLoadsASoundOnceAndLogsAnErrorForAMissingOne()
	{
		HostScene.Build();
		SoundPreloadMgr sounds = SoundPreloadMgr.GetInstance();
		// AllClear before and after makes this test's load the first one and leaves nothing loaded
		// afterwards.
		sounds.AllClear();
		AudioClip drink = sounds.GetSoundPrefabs(SoundPreloadMgr.SoundType.Dryearth, SoundPreloadMgr.SoundName.Drink) as AudioClip;
		Assert.Equal("Drink", drink.name);
		Assert.True(drink.length > 0);
		// Even after the host scene is built again, the same request returns the very same clip
		// object, so the sound is loaded once.
		HostScene.Build();
		Assert.Same(drink, SoundPreloadMgr.GetInstance().GetSoundPrefabs(SoundPreloadMgr.SoundType.Dryearth, SoundPreloadMgr.SoundName.Drink));
		// A sound that is missing for its type gives null and an Error log line.
		List<string> logs = Logs(() => Assert.Null(sounds.GetSoundPrefabs(SoundPreloadMgr.SoundType.FoodSafety, SoundPreloadMgr.SoundName.fallDown_15)));
		Assert.Contains(logs, l => l.StartsWith("Error "));
		sounds.AllClear();
	}

	[Fact]
	public void VoiceManagerPlaysAndStopsByChannel()
	{
		HostScene.Build();
		GameObject late = new GameObject("late");
		late.AddComponent<AudioSource>();
		// A VoiceManager added on a later, separate object does not start its AudioSource.
		late.AddComponent<VoiceManager>().PlayAudioClip(HostScene.Clip("early", 2));
		Assert.False(late.GetComponent<AudioSource>().isPlaying);
		VoiceManager voice = GameObject.Find("ARVoice").GetComponent<VoiceManager>();
		// A null clip plays nothing.
		voice.PlayAudioClip(null, 0);
		Assert.False(voice.IsPlaying());
		// Channel 1 loops (third argument true) and channel 0 does not. After 1.1 s the 1 s speech
		// is over and only channel 1 plays. IsPlaying() with no channel is true in that state and
		// false once channel 1 stops.
		voice.PlayAudioClip(HostScene.Clip("bg", 1), 1, true);
		voice.PlayAudioClip(HostScene.Clip("speech", 1), 0);
		Engine.Run(1.1f);
		Assert.False(voice.IsPlaying(0));
		Assert.True(voice.IsPlaying(1) && voice.IsPlaying());
		voice.Stop(1);
		Assert.False(voice.IsPlaying());
		voice.PlayAudioClip(HostScene.Clip("speech", 1), 0);
		voice.PlayAudioClip(HostScene.Clip("bg", 1), 1, true);
		voice.StopAll();
		Assert.False(voice.IsPlaying(0) || voice.IsPlaying(1));
	}

	[Fact]
	public void BirdsFlyTheirWayOverAndOverAgain()
	{
		HostScene.Build();
		GameObject sky = new GameObject("sky");
		// The object is inactive while Fill sets the birds, so the script wakes with them in
		// place.
		sky.SetActive(false);
		BirdFly birds = CardKit.Fill(sky.AddComponent<BirdFly>());
		sky.SetActive(true);
		// bird1 is past x -29 at 19.9 s and back above -2 by 20.2 s, so its path starts over.
		// Another 60 s later, all three birds are still active.
		Engine.Run(19.9f);
		Assert.True(birds.bird1.transform.localPosition.x < -29);
		Engine.Run(0.3f);
		Assert.True(birds.bird1.transform.localPosition.x > -2);
		Engine.Run(60);
		Assert.True(birds.bird1.activeSelf && birds.bird2.activeSelf && birds.bird3.activeSelf);
		Assert.True(birds.bird3.transform.localPosition.x < -1);
	}

	[Fact]
	public void TreeTurnsWhileTheEarthSaysSoAndRewindsWhenItStops()
	{
		HostScene.Build();
		GameObject earth = new GameObject("Earth");
		earth.SetActive(false);
		EarthAR flag = earth.AddComponent<EarthAR>();
		// EarthAR itself is disabled; the test drives doTreeEffct directly.
		flag.enabled = false;
		earth.SetActive(true);
		Transform tree = new GameObject("tree").AddComponent<Tree>().transform;
		Engine.Run(1);
		Assert.Equal(Quaternion.identity, tree.localRotation);
		// After 4.1 s with the flag on, the tree's z angle is 90. Clearing the flag brings it back
		// to identity in one frame, and setting the flag again starts it turning.
		flag.doTreeEffct = true;
		Engine.Run(4.1f);
		Assert.InRange(tree.localEulerAngles.z, 89.99f, 90.01f);
		flag.doTreeEffct = false;
		Engine.Frame(1f / 30);
		Assert.Equal(Quaternion.identity, tree.localRotation);
		flag.doTreeEffct = true;
		Engine.Run(0.5f);
		Assert.NotEqual(Quaternion.identity, tree.localRotation);
	}

	[Fact]
	public void HouseRisesToFiftyEightWithinOneToFourSecondsAndResetPutsItBack()
	{
		HostScene.Build();
		House house = new GameObject("house").AddComponent<House>();
		house.transform.localPosition = new Vector3(1, 2, 3);
		// The house starts from y 2. At 0.9 s it is partway to 58, and Reset puts it back at (1,
		// 2, 3) and keeps it there. A full run reaches exactly (1, 58, 3) by 4.1 s.
		house.DoMoveEffect();
		Engine.Run(0.9f);
		Assert.InRange(house.transform.localPosition.y, 2.1f, 57.9f);
		house.Reset();
		Assert.Equal(new Vector3(1, 2, 3), house.transform.localPosition);
		Engine.Run(0.5f);
		Assert.Equal(new Vector3(1, 2, 3), house.transform.localPosition);
		house.DoMoveEffect();
		Engine.Run(0.9f);
		Assert.True(house.transform.localPosition.y < 58);
		Engine.Run(3.2f);
		Assert.Equal(new Vector3(1, 58, 3), house.transform.localPosition);
		house.Reset();
		Assert.Equal(new Vector3(1, 2, 3), house.transform.localPosition);
	}

	[Fact]
	public void ScaleUIAnimationShrinksToItsTarget()
	{
		HostScene.Build();
		ScaleUIAnimationCtr ui = new GameObject("panel").AddComponent<ScaleUIAnimationCtr>();
		// ScaleTO is private, so it is set by reflection before the first frame.
		Set(ui, "ScaleTO", 0.5f);
		Engine.Frame(1f / 30);
		Assert.Same(ui, ScaleUIAnimationCtr.m_instance);
		// From scale 1, x is still above 0.5 after 0.2 s and between 0.43 and 0.5 after 1.2 s. z
		// stays 1.
		ui.ScaleAnimation(true);
		Engine.Run(0.2f);
		Assert.True(ui.transform.localScale.x > 0.5f);
		Engine.Run(1);
		Assert.InRange(ui.transform.localScale.x, 0.43f, 0.5f);
		Assert.Equal(1, ui.transform.localScale.z);
	}

	[Fact]
	public void ObjInCameraLogsNearTheCentreAndWhenItComesAndGoes()
	{
		HostScene.Build();
		GameObject thing = new GameObject("thing");
		thing.transform.position = new Vector3(0, 0, 10);
		thing.AddComponent<ObjInCamera>();
		// At (0, 0, 10) the first frame logs In Camera and then OnBecameVisible. At (5, 0, 10) it
		// logs nothing. Moved to z -10, it logs only OnBecameInvisible.
		Assert.Equal(new[] { "Log -------------In Camera-----------------", "Log OnBecameVisible" }, Logs(() => Engine.Frame(1f / 30)));
		thing.transform.position = new Vector3(5, 0, 10);
		Assert.Empty(Logs(() => Engine.Frame(1f / 30)));
		thing.transform.position = new Vector3(5, 0, -10);
		Assert.Equal(new[] { "Log OnBecameInvisible" }, Logs(() => Engine.Frame(1f / 30)));
	}

	[Fact]
	public void MyClassSaysWhatItIs()
	{
		Assert.Equal("MyClass DLL!!!!", new MyClass().test());
	}
}
