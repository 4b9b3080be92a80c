/*
 * Drives HealthAR1, RecycleAR, TravelAR and WorryAR through a whole round in a built host scene,
 * ticking simulated time with Engine and tapping objects with HostScene. Each test wires the
 * card's scene objects into its fields and lets CardKit.Fill supply the rest. Only then does it
 * activate the card, so the card's startup code runs with those fields already set. The round's
 * end is read from the "ReGame(true)" entry in the AppUI message list, and sounds are read through
 * Hears. Timing checks pair a fixed Engine.Run, which must not reach the end yet, with a short
 * RunUntil window that must.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class OwnSoundCardTestsB
{
	/// <summary>
	/// Makes a tappable child at (x, 0, 0) with an Animator so the card can drive its animations;
	/// the distinct x values place the actors side by side.
	/// </summary>
	static GameObject Actor(Transform card, string name, float x)
	{
		GameObject go = HostScene.Tappable(card, name, new Vector3(x, 0, 0));
		go.AddComponent<Animator>();
		return go;
	}

	/// <summary>
	/// True when any AudioSource on the card's GameObject is playing this clip now, so a clip that
	/// has already finished reads as false.
	/// </summary>
	static bool Hears(Component card, AudioClip clip)
	{
		return card.GetComponents<AudioSource>().Any(s => s.isPlaying && s.clip == clip);
	}

	/// <summary>
	/// Returns the card and, through ui, the host scene's message log that the tests search for
	/// ReGame calls.
	/// </summary>
	static HealthAR1 Health(out AppUI ui)
	{
		ui = HostScene.Build();
		GameObject go = HostScene.Card("HealthAR1");
		HealthAR1 card = go.AddComponent<HealthAR1>();
		card.oldman_05_01 = Actor(go.transform, "oldman_05_01", -3);
		card.oldman_05_02 = Actor(go.transform, "oldman_05_02", -2);
		card.oldwoman_05_01 = Actor(go.transform, "oldwoman_05_01", 2);
		card.car_05_01 = Actor(go.transform, "car_05_01", 4);
		CardKit.Fill(card);
		// rings starts hidden so the test can wait for the card itself to show it as the tap
		// prompt.
		card.rings.SetActive(false);
		go.SetActive(true);
		return card;
	}

	[Fact]
	public void HealthAR1_TheCarComesOnlyAfterTheTapOnTheFallenOldWoman()
	{
		AppUI ui;
		HealthAR1 card = Health(out ui);
		// Within 40 s the prompt appears with auiClip5; 20 more seconds without a tap must still
		// not end the round.
		Assert.True(CardKit.RunUntil(() => card.rings.activeSelf, 40));
		Assert.True(Hears(card, card.auiClip5));
		Engine.Run(20);
		Assert.DoesNotContain("ReGame(true)", ui.messages);

		// The tap hides the prompt and starts auiClip3 within the same call; the rest of the story
		// then plays until the end message, which must come within 20 s.
		HostScene.Tap(card.oldwoman_05_01);
		Assert.False(card.rings.activeSelf);
		Assert.True(Hears(card, card.auiClip3));
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), 20));
		Assert.False(card.oldwoman_05_01.activeSelf);
		Assert.True(Hears(card, card.againClip));
	}

	[Fact]
	public void HealthAR1_ResetAllAfterTheEndTellsTheStoryAgain()
	{
		AppUI ui;
		HealthAR1 card = Health(out ui);
		CardKit.RunUntil(() => card.rings.activeSelf, 40);
		HostScene.Tap(card.oldwoman_05_01);
		CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), 20);

		// ResetAll sends ReGame(false) as its last message, shows the old woman again and restarts
		// with auiClip1, and the prompt returns within 40 s.
		card.ResetAll();
		Assert.Equal("ReGame(false)", ui.messages.Last());
		Assert.True(card.oldwoman_05_01.activeSelf);
		Assert.True(Hears(card, card.auiClip1));
		Assert.True(CardKit.RunUntil(() => card.rings.activeSelf, 40));
	}

	[Fact]
	public void RecycleAR_EachJunkTappedTurnsIntoSomethingNewThenTheRoundEnds()
	{
		AppUI ui = HostScene.Build();
		GameObject go = HostScene.Card("RecycleAR");
		RecycleAR card = go.AddComponent<RecycleAR>();
		// Each name is also a public field of RecycleAR, set by reflection below, and each junk
		// object gets its own zhishi_01 pointer child.
		string[] junk = { "vase_07_02", "badminton_07_01", "candelabrum_07_01", "vase_07_01", "house_07_01", "carriage_07_01", "robot_07_01" };
		for (int i = 0; i < junk.Length; i++)
		{
			GameObject j = HostScene.Tappable(go.transform, junk[i], new Vector3(i - 3, 0, 0));
			HostScene.Child(j.transform, "zhishi_01");
			typeof(RecycleAR).GetField(junk[i]).SetValue(card, j);
		}
		CardKit.Fill(card);
		go.SetActive(true);

		// One frame in, the intro is running, so tapping the vase must leave it shown.
		Engine.Frame(1f / 30);
		HostScene.Tap(card.vase_07_02);
		Assert.True(card.vase_07_02.activeSelf, "no tap counts during the intro");
		// The robot's pointer showing within 5 s marks the start of the tapping phase.
		Assert.True(CardKit.RunUntil(() => card.robot_07_01.transform.Find("zhishi_01").gameObject.activeSelf, 5));

		// Tapped from the robot back to the vase; the end message must not appear before the last
		// tap, and each tapped object hides at once.
		foreach (string name in junk.Reverse())
		{
			Assert.DoesNotContain("ReGame(true)", ui.messages);
			HostScene.Tap(go.transform.Find(name).gameObject);
			Assert.False(go.transform.Find(name).gameObject.activeSelf);
		}
		// After 1.1 s the new things (bulb, toy, box) are shown and bulkGrey1 is hidden; the end
		// follows within 5 s.
		Engine.Run(1.1f);
		Assert.True(card.bulb_07_01.activeSelf && card.toy_07_01.activeSelf && card.box_07_02.activeSelf);
		Assert.False(card.bulkGrey1.activeSelf);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), 5));
		Assert.True(Hears(card, card.againPlay));
	}

	[Fact]
	public void TravelAR_ThePeopleGoOutFromTheSeaAndHomeAtNightfall()
	{
		AppUI ui = HostScene.Build();
		new GameObject("Directional light").AddComponent<Light>();
		GameObject go = HostScene.Card("TravelAR");
		TravelAR card = go.AddComponent<TravelAR>();
		GameObject sea = HostScene.Tappable(go.transform, "Sea", new Vector3(-3, 0, 0));
		card.house1 = Actor(go.transform, "house_16_01", 3);
		card.peopleSea = new[] { Actor(go.transform, "seaman", -1) };
		card.peopleHouse = new[] { Actor(go.transform, "houseman", 1) };
		// Both walkers get the same 2 s times and start position, so the sea group and the house
		// group move on one schedule.
		foreach (GameObject man in card.peopleSea.Concat(card.peopleHouse))
		{
			PeopleMove walk = man.AddComponent<PeopleMove>();
			walk.time1 = walk.time2 = 2;
			walk.firstPosition = new Vector3(0, 0, -1);
		}
		card.house2 = Actor(go.transform, "house2", 0);
		card.house3 = Actor(go.transform, "house3", 0);
		// These four children exist with MeshRenderers before the card wakes.
		foreach (string field in new[] { "sun", "yun", "yun1", "NightMask" })
			HostScene.Child(go.transform, field).AddComponent<MeshRenderer>();
		CardKit.Fill(card);
		go.SetActive(true);

		// The sea pointer must stay hidden for the first 10 s and show within the next 2 s.
		Engine.Run(10);
		Assert.False(card.zhishiSea.activeSelf);
		Assert.True(CardKit.RunUntil(() => card.zhishiSea.activeSelf, 2));
		HostScene.Tap(sea);
		Assert.True(card.peopleHouse[0].activeSelf);
		Assert.True(CardKit.RunUntil(() => card.zhishiHouse.activeSelf, 12));
		HostScene.Tap(card.house1);
		Assert.True(Hears(card, card.travel2Clip));
		// 24 s after the house tap the round is still going, house1's Animator is in inflation_01
		// and the house people are hidden; the end then comes within 2 s.
		Engine.Run(24);
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		Assert.True(card.house1.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("inflation_01"));
		Assert.False(card.peopleHouse[0].activeSelf);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), 2));
		Assert.True(Hears(card, card.againClip));
	}

	[Fact]
	public void WorryAR_TheBuildingWorkAndThePassingCarsAngerTumeimei()
	{
		AppUI ui = HostScene.Build();
		GameObject go = HostScene.Card("WorryAR");
		WorryAR card = go.AddComponent<WorryAR>();
		GameObject first = HostScene.Tappable(go.transform, "ClickPosition", new Vector3(-2, 0, 0));
		GameObject second = HostScene.Tappable(go.transform, "ClickPosition1 ", new Vector3(2, 0, 0));
		card.zhishi = HostScene.Child(first.transform, "zhishi");
		card.zhishi1 = HostScene.Child(second.transform, "zhishi1");
		card.tumeimei = Actor(go.transform, "tumeimei", 0);
		card.car1 = Actor(go.transform, "car1", 5);
		card.car2 = Actor(go.transform, "car2", 5);
		card.car3 = Actor(go.transform, "car3", 5);
		CardKit.Fill(card);
		go.SetActive(true);

		// At 3 s the first tap is ignored and its pointer stays; at 5.5 s the same tap starts
		// decorateClip and the drill.
		Engine.Run(3);
		HostScene.Tap(first);
		Assert.True(card.zhishi.activeSelf, "the pointer's collider is off at first");
		Engine.Run(2.5f);
		HostScene.Tap(first);
		Assert.True(Hears(card, card.decorateClip) && card.drill.activeSelf);
		// The second pointer shows within 5.1 s, and tapping it brings car3 and the anger object.
		Assert.True(CardKit.RunUntil(() => card.zhishi1.activeSelf, 5.1f));
		HostScene.Tap(second);
		Assert.True(card.car3.activeSelf && card.anger.activeSelf);
		// 21.5 s later both are gone and the round has not ended; the end follows within 1 s, and
		// ResetAll then hides drill, brick and wood.
		Engine.Run(21.5f);
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		Assert.False(card.car3.activeSelf || card.anger.activeSelf);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), 1));
		Assert.True(Hears(card, card.againClip));
		card.ResetAll();
		Assert.False(card.drill.activeSelf || card.brick.activeSelf || card.wood.activeSelf);
	}
}
