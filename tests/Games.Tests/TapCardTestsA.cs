/*
 * Plays each tap-through card from the scan to ReGame(true) by tapping or dragging its targets,
 * waiting on rings between steps and noting which speech clips were heard. Each test builds the
 * card's children by path and position with HostScene, fills the component through CardKit.Fill,
 * activates the card, then alternates Tap and Wait. End does the last step and compares the heard
 * clips. voice and loop are the first and second AudioSource on ARVoice, and only Hear fills
 * heard; Wait, Tap, End and Drag call it.
 */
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
	// xunit makes a new instance for each test, so each starts on a freshly built host scene.
	AppUI ui = HostScene.Build();
	/// <summary>
	/// The tests rely on this order: index 0 on ARVoice is the speech channel and index 1 is the
	/// loop.
	/// </summary>
	AudioSource voice = GameObject.Find("ARVoice").GetComponents<AudioSource>()[0];
	AudioSource loop = GameObject.Find("ARVoice").GetComponents<AudioSource>()[1];
	List<string> heard = new List<string>();

	// Runs a frame, then frames until the condition holds, noting each clip heard on the speech
	// channel.
	void Wait(Func<bool> condition, float maxSeconds = 30)
	{
		// The frame runs first so that a condition that already held before the step is checked
		// only after the step has had a frame, as when ring 2 is waited on twice in Cup.
		Engine.Frame(1f / 30);
		Assert.True(CardKit.RunUntil(() => { Hear(); return condition(); }, maxSeconds));
	}

	void Hear()
	{
		// A clip's name is added only when it differs from the last entry, so a clip heard over
		// many frames counts once; the same clip played twice in a row is also noted once.
		if (voice.isPlaying && (heard.Count == 0 || heard[heard.Count - 1] != voice.clip.name))
			heard.Add(voice.clip.name);
	}

	void Tap(GameObject go)
	{
		HostScene.Tap(go);
		Hear();
	}

	bool Ended { get { return ui.messages.Contains("ReGame(true)"); } }

	// Ends the story with the last step and checks the prompt came only then, after the clips
	// heard on the speech channel.
	void End(Action lastStep, params string[] clips)
	{
		// Ended must still be false before the last step, so an early prompt fails here. After the
		// wait, Hear catches a clip started on the final frame, and heard must then equal the
		// given clips exactly, in order, from the start of the test.
		Assert.False(Ended);
		lastStep();
		Wait(() => Ended);
		Hear();
		Assert.Equal(clips, heard);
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
		// The taps go sheep, desk, kettle, cup, with rings 1, 3 and 2 showing between them; after
		// ring 2 shows again, the cup is tapped four times in all.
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
		Assert.False(loop.isPlaying);
		Assert.True(story.cloud.activeSelf);
		// After the fruits, the cup's material color must no longer be white.
		Assert.NotEqual(Color.white, cup.GetComponent<Renderer>().material.color);
	}

	[Fact]
	public void DressClothDressesForEachOfTheFourSeasons()
	{
		GameObject card = HostScene.Card("DressCloth");
		DressCloth story = card.AddComponent<DressCloth>();
		string[] seasons = { "spring", "summer", "autumn", "winter" };
		// Sixteen buttons, four per season, each named after its season. x = i/4·2 − 3 gives −3,
		// −1, 1, 3 per season and y = i%4 − 1.5 gives −1.5 to 1.5; for example, i = 5 (summer)
		// sits at (−1, −0.5, 0).
		story.Button = new SphereCollider[16];
		for (int i = 0; i < 16; i++)
		{
			story.Button[i] = new GameObject(seasons[i / 4]).AddComponent<SphereCollider>();
			story.Button[i].transform.SetParent(card.transform);
			story.Button[i].transform.localPosition = new Vector3(i / 4 * 2 - 3, i % 4 - 1.5f, 0);
		}
		// The buttons are set before Fill and activation, so the card has them when it starts.
		CardKit.Fill(story, 7);
		card.SetActive(true);

		Wait(() => voice.isPlaying);
		foreach (string season in new[] { "spring", "summer", "autumn" })
			Tap(GameObject.Find(season));
		float lastTap = Time.time;
		End(() => Tap(GameObject.Find("winter")), "clips0", "clips2", "clips3", "clips4", "clips1", "clips5");
		Assert.False(loop.isPlaying);
		// The prompt must come more than 4 s after the winter tap.
		Assert.True(Time.time - lastTap > 4);
		Assert.True(story.Snow.activeSelf && story.Players[3].activeSelf && !story.Players[0].activeSelf);
		// planeMat[2] must be the plane's material at the end.
		Assert.Same(story.planeMat[2], story.Plane.material);
		// Play again: the ground summer tinted green is white again.
		story.ResetAll();
		Assert.Equal(Color.white, story.planeMat[0].color);
	}

	static ElevatorSecurity Elevator(out GameObject door)
	{
		GameObject card = HostScene.Card("ElevatorSecurity");
		door = HostScene.Tappable(card.transform, "door", Vector3.zero);
		ElevatorSecurity story = CardKit.Fill(card.AddComponent<ElevatorSecurity>(), 4);
		card.SetActive(true);
		return story;
	}

	[Fact]
	public void ElevatorSecurityRaisesShakesAndDropsTheLift()
	{
		GameObject door;
		ElevatorSecurity story = Elevator(out door);

		Tap(door);
		Wait(() => story.rings.activeSelf);
		// After the first tap and ring, floors[0] must be at y 0.8, to 3 decimal places.
		Assert.Equal(0.8f, story.floors[0].localPosition.y, 3);
		Tap(door);
		Wait(() => story.rings.activeSelf);
		End(() => Tap(door), "clips0", "clips1", "clips2");
		// The first animator is in state hug at the end, and spring must show within a second
		// after it.
		Assert.True(story.anim[0].GetCurrentAnimatorStateInfo(0).IsName("hug"));
		Wait(() => story.spring.activeSelf, 1);
	}

	[Fact]
	public void ElevatorSecurityReplayedDuringTheRiseWaitsForTheDoorAgain()
	{
		GameObject door;
		ElevatorSecurity story = Elevator(out door);

		Tap(door);
		// ResetAll comes one second after the tap, while the rise is under way.
		Engine.Run(1);
		story.ResetAll();
		// No light blinks and the next tap starts the rise again, not the shake.
		Assert.False(CardKit.RunUntil(() => story.lights[2].activeSelf, 3));
		Tap(door);
		// voice is checked right after the tap, so no speech clip may start on the tap itself.
		Assert.False(voice.isPlaying);
	}

	[Fact]
	public void EyeWalksTheSheepThroughTheMachineAndTakesOffItsGlasses()
	{
		GameObject card = HostScene.Card("Eye");
		Transform t = card.transform;
		GameObject sheep = HostScene.Child(t, "mesh/juanjuanyang_02");
		sheep.AddComponent<Animator>();
		// The walk into the machine ends where the sheep's local x drops below 0.3.
		sheep.transform.localPosition = new Vector3(1, 0, 0);
		GameObject body = HostScene.Tappable(sheep.transform, "juanjuanyang_01", Vector3.zero);
		GameObject machine = HostScene.Tappable(t, "machine", new Vector3(-3, 0, 0));
		Eye story = CardKit.Fill(card.AddComponent<Eye>(), 5);
		card.SetActive(true);

		Wait(() => story.rings[0].activeSelf);
		Tap(machine);
		Wait(() => !story.glasses.activeSelf);
		// lightMat[0]'s material must be green by the time glasses goes off.
		Assert.Equal(Color.green, story.lightMat[0].material.color);
		Wait(() => story.rings[1].activeSelf);
		End(() => Tap(body), "clips0", "clips1", "clips2", "clips3");
		Assert.False(loop.isPlaying);
	}

	[Fact]
	public void EyeReplayedMidWalkKeepsTheSheepAtItsStart()
	{
		GameObject card = HostScene.Card("Eye");
		GameObject sheep = HostScene.Child(card.transform, "mesh/juanjuanyang_02");
		sheep.AddComponent<Animator>();
		sheep.transform.localPosition = new Vector3(1, 0, 0);
		GameObject machine = HostScene.Tappable(card.transform, "machine", new Vector3(-3, 0, 0));
		Eye story = CardKit.Fill(card.AddComponent<Eye>(), 5);
		card.SetActive(true);

		Wait(() => story.rings[0].activeSelf);
		Tap(machine);
		Engine.Run(1);
		// Play again one second into the walk; 8 s later the sheep must still be at its start x =
		// 1 and ring 1 off, so the walk was stopped.
		story.ResetAll();
		Engine.Run(8);
		Assert.Equal(new Vector3(1, 0, 0), sheep.transform.localPosition);
		Assert.False(story.rings[1].activeSelf);
	}

	[Fact]
	public void FireIsPutOutByTheFireEngine()
	{
		GameObject card = HostScene.Card("Fire");
		Transform t = card.transform;
		GameObject engine = HostScene.Child(t, "color mesh/ar10_xiaofangche");
		engine.AddComponent<Animator>();
		// The engine drives in until its local x drops below 1.7.
		engine.transform.localPosition = new Vector3(3, 0, 0);
		GameObject truck = HostScene.Tappable(engine.transform, "che", Vector3.zero);
		HostScene.Child(t, "mesh/ar10_shapi").AddComponent<Animator>();
		ParticleSystem flames = HostScene.Child(t, "fire").AddComponent<ParticleSystem>();
		HostScene.Child(t, "fire/Smoke PS").AddComponent<ParticleSystem>();
		GameObject house = HostScene.Tappable(t, "loufang", new Vector3(-3, 0, 0));
		GameObject button = HostScene.Tappable(t, "anniu", new Vector3(0, -2, 0));
		Fire story = CardKit.Fill(card.AddComponent<Fire>(), 6);
		card.SetActive(true);

		Tap(house);
		Assert.True(flames.gameObject.activeSelf);
		// A tap on the truck while it drives in does nothing.
		Engine.Run(0.5f);
		Tap(truck);
		Assert.False(story.rings[2].activeSelf);
		Wait(() => story.rings[1].activeSelf);
		Tap(truck);
		Wait(() => story.rings[2].activeSelf);
		End(() => Tap(button), "clips0", "clips1", "clips2", "clips4");
		Assert.False(loop.isPlaying);
		Assert.True(story.Water.activeSelf);
		// The flames' sizeOverLifetime constantMax must be 0 at the end.
		Assert.Equal(0f, flames.sizeOverLifetime.size.constantMax);
	}

	[Fact]
	public void KinderGartenFliesTheSchoolRoundTheEarthThreeTimes()
	{
		GameObject card = HostScene.Card("KinderGarten");
		Animator school = HostScene.Child(card.transform, "color mesh/ar14_youeryuan").AddComponent<Animator>();
		GameObject tap = HostScene.Tappable(card.transform, "ar14_01", Vector3.zero);
		KinderGarten story = CardKit.Fill(card.AddComponent<KinderGarten>(), 6);
		card.SetActive(true);

		Wait(() => voice.isPlaying);
		Tap(tap);
		// The first tap must turn chibang on and put the school's Animator in state fly within the
		// same call.
		Assert.True(story.chibang.activeSelf && school.GetCurrentAnimatorStateInfo(0).IsName("fly"));
		Wait(() => story.ring.activeSelf);
		Tap(tap);
		Wait(() => story.ring.activeSelf);
		// The tap is made three times in all, each after ring shows, and the third ends the story.
		End(() => Tap(tap), "clips0", "clips1", "clips2", "clips3", "clips4");
		Assert.False(loop.isPlaying);
		Assert.False(story.chibang.activeSelf);
		// Earth's rotation must no longer be identity after the flights.
		Assert.NotEqual(Quaternion.identity, story.Earth.transform.rotation);
	}

	[Fact]
	public void NotBadFoodFreshensTheFoodWithTheDraggedLight()
	{
		GameObject card = HostScene.Card("NotBadFood");
		Transform t = card.transform;
		GameObject light = HostScene.Tappable(t, "mesh/freshLight", new Vector3(0, -2, 0));
		light.AddComponent<ControllerCup>();
		light.AddComponent<Light>();
		HostScene.Child(t, "mesh/ar02_juanjuanyang_02").AddComponent<Animator>();
		GameObject desk = HostScene.Tappable(t, "desk", new Vector3(-3, 0, 0));
		GameObject fish = HostScene.Tappable(t, "fish", new Vector3(3, 0, 0));
		NotBadFood story = CardKit.Fill(card.AddComponent<NotBadFood>(), 5);
		card.SetActive(true);

		Tap(desk);
		Wait(() => story.rings[1].activeSelf);
		Tap(fish);
		Wait(() => story.rings[2].activeSelf);
		Tap(light);
		// Tapping the light sets its intensity to 8 at once; the drag one unit to the right is the
		// last step.
		Assert.Equal(8f, light.GetComponent<Light>().intensity);
		End(() => Drag(light, light.transform.position + new Vector3(1, 0, 0)), "clips0", "clips1", "clips2", "clips3");
		Assert.False(loop.isPlaying);
		Assert.True(story.newfoods[0].activeSelf && !story.colorFoods[0].activeSelf);

		// Play again: the light goes back to 1, the foods back, and the desk starts the story again.
		story.ResetAll();
		Assert.Equal("ReGame(false)", ui.messages[ui.messages.Count - 1]);
		Assert.Equal(1f, light.GetComponent<Light>().intensity);
		Assert.True(!story.newfoods[0].activeSelf && story.colorFoods[0].activeSelf);
		Tap(desk);
		Assert.False(story.rings[0].activeSelf);
		Assert.True(voice.isPlaying && voice.clip.name == "clips0");
	}

	[Fact]
	public void NotPiddleTurnsTheFoodOnThePlateIntoACake()
	{
		GameObject card = HostScene.Card("NotPiddle");
		Transform t = card.transform;
		GameObject dish = HostScene.Tappable(t, "teshupanzi", Vector3.zero);
		dish.GetComponent<BoxCollider>().isTrigger = true;
		// The card goes on when the dish has 7 children: its 6 parts and the dropped food.
		for (int i = 0; i < 6; i++)
			HostScene.Child(dish.transform, "part" + i);
		GameObject food = HostScene.Tappable(t, "food", new Vector3(3, 0, 0));
		food.AddComponent<ControllerCup>();
		food.AddComponent<Rigidbody>();
		HostScene.Child(t, "miaoxiaomei").AddComponent<Animator>();
		GameObject fish = HostScene.Tappable(t, "ar03_yu01", new Vector3(-3, 0, 0));
		GameObject jelly = HostScene.Tappable(t, "miaoxiaomei_01", new Vector3(-1.5f, 0, 0));
		NotPiddle story = CardKit.Fill(card.AddComponent<NotPiddle>(), 5, 3);
		card.SetActive(true);

		Tap(fish);
		Wait(() => story.rings[1].activeSelf);
		Tap(jelly);
		// A second passes before the drag. Dropped on the dish, the food must become the dish's
		// child, and ring 2 must show at once.
		Engine.Run(1);
		Drag(food, dish.transform.position);
		Assert.Same(dish.transform, food.transform.parent);
		Assert.True(story.rings[2].activeSelf);
		End(() => Tap(dish), "clips0", "clips1", "clips2", "clips3");
		Assert.False(loop.isPlaying);
		Assert.True(story.cake.activeSelf);
		Assert.False(food.activeSelf);
	}

	// The child presses on the item, moves it to the point in a few steps and lets go.
	void Drag(GameObject item, Vector3 to)
	{
		// Presses at the item's screen point, then moves five times to 1/5 … 5/5 of the way with a
		// frame each; for example, from x 0 to 1 the moves hit 0.2, 0.4, 0.6, 0.8 and 1. Hear runs
		// every frame so clips started mid-drag are noted, and a last frame after the release lets
		// the drop take effect.
		Vector3 from = item.transform.position;
		Engine.Press(Camera.main.WorldToScreenPoint(from));
		Engine.Frame(1f / 30);
		for (int i = 1; i <= 5; i++)
		{
			Engine.Move(Camera.main.WorldToScreenPoint(Vector3.Lerp(from, to, i / 5f)));
			Engine.Frame(1f / 30);
			Hear();
		}
		Engine.Release();
		Engine.Frame(1f / 30);
	}
}
