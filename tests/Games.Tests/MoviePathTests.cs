/*
 * Six facts check cards that play a movie segment before their story. Plane writes the segment
 * table to GetMovieData.Jsoncontent, adds a Plane child with the player components, and writes an
 * empty .mp4 under persistentDataPath/AR. SegmentPlays then checks that the card stays on the Hide
 * layer for the segment's length and comes back to the AR layer close to its end. The facts that
 * loop twice or reset mid-story check that ResetAll plays the segment again and holds the moving
 * parts where they started while it plays. Jsoncontent is a static, so each call of Plane replaces
 * the table the last one wrote.
 */
using System.IO;
using EasyAR;
using UnityEngine;
using Xunit;

/// <summary>
/// The movie path: a "Plane" with PlayMovie plays the card's segment of a movie under
/// persistentDataPath/AR, hiding the card's model, and the story goes on when it ends.
/// </summary>
public class MoviePathTests
{
	/// <summary>
	/// Layer indexes looked up by name; a layer not defined in the project gives -1, and every
	/// layer check would then compare with -1.
	/// </summary>
	static readonly int Hide = LayerMask.NameToLayer("Hide"), AR = LayerMask.NameToLayer("AR");

	/// <summary>
	/// A "Plane" under parent, the movie data with the card's segment (1 s to 1 s + duration ms)
	/// among others, and a placeholder file named after parent less its last 7 characters.
	/// </summary>
	internal static void Plane(Transform parent, string movie, int duration)
	{
		// Two JSON objects joined by ';': one for another movie file, and one for the given movie,
		// where the entry starting at 1000 ms with the given duration is the card's segment, among
		// others.
		GetMovieData.Jsoncontent = "{\"other.mp4\":[{\"name\":\"zhuxiaopang\",\"start\":\"0\",\"duration\":\"9\"}]};{\"" + movie
			+ "\":[{\"name\":\"shapi\",\"start\":\"0\",\"duration\":\"9\"},{\"name\":\"zhuxiaopang\",\"start\":\"1000\",\"duration\":\"" + duration + "\"}]}";
		GameObject plane = HostScene.Child(parent, "Plane");
		plane.AddComponent<VideoPlayerBaseBehaviour>();
		plane.AddComponent<PlayMovie>();
		string folder = Application.persistentDataPath + "/AR/";
		Directory.CreateDirectory(folder);
		// The placeholder is named after parent with its last 7 characters dropped:
		// "BS0204MK2017SXGH_Holder" becomes "BS0204MK2017SXGH.mp4". It has no content; only its
		// name and place are used.
		File.WriteAllBytes(folder + parent.name.Substring(0, parent.name.Length - 7) + ".mp4", new byte[0]);
	}

	/// <summary>A card under an image target whose first child is the card's holder, as on the app's pages.</summary>
	static GameObject CardOnTarget(string name, string target)
	{
		GameObject card = HostScene.Card(name, target);
		// The card's grandparent is the image target.
		Transform t = card.transform.parent.parent;
		t.Find("FixdedPosition").SetParent(t);
		return card;
	}

	/// <summary>The model is hidden while the segment plays and shown when its duration has passed.</summary>
	static void SegmentPlays(GameObject card, float seconds)
	{
		// One frame in, the model must already be hidden and Heard(1) must report nothing.
		Engine.Frame(1f / 30);
		Assert.Equal(Hide, card.layer);
		Assert.Null(TapCardTestsB.Heard(1));
		// Up to 0.2 s before the segment ends, the model stays hidden; it must then return to AR
		// within 0.4 s. For 2 s, that is hidden at 1.8 s and shown by 2.2 s.
		Engine.Run(seconds - 0.2f);
		Assert.Equal(Hide, card.layer);
		Assert.True(CardKit.RunUntil(() => card.layer == AR, 0.4f));
		// One more frame lets the card act on the segment's end before the caller checks it.
		Engine.Frame(1f / 30);
	}

	[Fact]
	public void CupHidesItsModelWhileItsSegmentPlaysThenTheStoryBegins()
	{
		HostScene.Build();
		GameObject card = CardOnTarget("Cup", "BS0201MK2017AXSB_Target");
		Transform t = card.transform;
		HostScene.Child(t, "mesh/ar01_cup").AddComponent<MeshRenderer>();
		HostScene.Child(t, "color mesh/ar01_beizi/gas");
		HostScene.Child(t, "color mesh/ar01_beizi").AddComponent<Animator>();
		Animator sheep = HostScene.Child(t, "color mesh/juanjuanyang_01").AddComponent<Animator>();
		foreach (string fruit in new[] { "grape", "cantaloup", "orange" })
			HostScene.Child(t, "mesh/" + fruit);
		GameObject drinker = HostScene.Tappable(t, "juanjuanyang", new Vector3(-2, 0, 0));
		CardKit.Fill(card.AddComponent<Cup>(), 7);
		// The placeholder goes under the target, so its name is taken from the target's name.
		Plane(t.parent.parent, "BS0201MK2017AXSB.mp4", 2000);
		card.SetActive(true);

		// 2 s here matches the 2000 ms duration passed to Plane.
		SegmentPlays(card, 2);
		// After the segment, clips6 plays on channel 1 and the sheep idles; the tap must then
		// start clips0 and the drink1 state.
		Assert.Equal("clips6", TapCardTestsB.Heard(1));
		Assert.True(sheep.GetCurrentAnimatorStateInfo(0).IsName("idle"));
		HostScene.Tap(drinker);
		Assert.Equal("clips0", TapCardTestsB.Heard(0));
		Assert.True(sheep.GetCurrentAnimatorStateInfo(0).IsName("drink1"));
	}

	[Fact]
	public void EnergyHoldsTheBusWhileItsSegmentPlaysThenDrivesItFromTheRoadsStart()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("Energy");
		// The holder's name gives the placeholder file BS0204MK2017SXGH.mp4, matching the movie
		// key.
		card.transform.parent.name = "BS0204MK2017SXGH_Holder";
		Energy energy = TapCardTestsB.Weather(card);
		// The bus stands half a unit before the road's end.
		Transform bus = card.transform.Find("color mesh/ar04_che");
		bus.localPosition = new Vector3(3, 0, -1.56f);
		Plane(card.transform.parent, "BS0204MK2017SXGH.mp4", 6000);
		card.SetActive(true);
		for (int run = 1; run <= 2; run++)
		{
			if (run == 2)
				energy.ResetAll();
			// The 6.5 s cap covers the 6000 ms segment.
			Assert.True(CardKit.RunUntil(() => card.layer == AR, 6.5f));
			Engine.Frame(1f / 30);
			Assert.Equal(0, TapCardTestsB.Ends(ui));
			// One frame after the model comes back, the bus must be near x = -3.7, not at the x =
			// 3 it was set to, on both runs.
			Assert.InRange(bus.localPosition.x, -3.749f, -3.7f);
			Assert.Equal("clips0", TapCardTestsB.Heard(0));
		}
	}

	[Fact]
	public void PhysicalMachinePlaysTheMovieAgainAfterResetAllAndDrivesOn()
	{
		AppUI ui = HostScene.Build();
		GameObject card = CardOnTarget("PhysicalMachine", "BS0208MK2017WLJX_Target");
		// This card looks its segment up under its holder's name.
		card.transform.parent.name = "BS0208MK2017WLJX";
		PhysicalMachine machine = TapCardTestsB.Machine(card);
		Plane(card.transform.parent.parent, "BS0208MK2017WLJX.mp4", 1000);
		card.SetActive(true);
		for (int run = 1; run <= 2; run++)
		{
			if (run == 2)
				machine.ResetAll();
			SegmentPlays(card, 1);
			Assert.Equal("clips0", TapCardTestsB.Heard(0));
			Assert.Equal("clips5", TapCardTestsB.Heard(1));
			// Ends counts across runs: before each run's drive it equals run - 1, and the drive
			// must raise it to run within 13 s.
			Assert.Equal(run - 1, TapCardTestsB.Ends(ui));
			Assert.True(CardKit.RunUntil(() => TapCardTestsB.Ends(ui) == run, 13));
		}
	}

	[Fact]
	public void PhysicalMachineHoldsTheTruckWhileTheMoviePlaysAgainAfterAResetMidDrive()
	{
		HostScene.Build();
		GameObject card = CardOnTarget("PhysicalMachine", "BS0208MK2017WLJX_Target");
		card.transform.parent.name = "BS0208MK2017WLJX";
		PhysicalMachine machine = TapCardTestsB.Machine(card);
		Plane(card.transform.parent.parent, "BS0208MK2017WLJX.mp4", 1000);
		card.SetActive(true);
		SegmentPlays(card, 1);
		Transform truck = machine.transform.Find("color mesh/AR08_che_00");
		Engine.Run(2);
		// Two seconds into the drive, the truck has left its start.
		Assert.True(truck.localPosition.x > 0.9f);
		machine.ResetAll();
		Engine.Run(0.5f);
		Assert.Equal(Hide, card.layer);
		// Half a second after the reset, the model is hidden again and the truck is held at x = 0.
		Assert.Equal(0, truck.localPosition.x);
	}

	[Fact]
	public void SafeToCrossTheRodePlaysTheMovieAgainAfterResetAllAndCrossesAgain()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("SafeToCrossTheRode");
		card.transform.parent.name = "BS0213MK2017VKPO_Holder";
		SafeToCrossTheRode cross = TapCardTestsB.Crossing(card);
		Plane(card.transform.parent, "BS0213MK2017VKPO.mp4", 1000);
		card.SetActive(true);
		for (int run = 1; run <= 2; run++)
		{
			if (run == 2)
				cross.ResetAll();
			SegmentPlays(card, 1);
			Assert.Equal("clips3", TapCardTestsB.Heard(1));
			// The crossing for this run is driven and checked by TapCardTestsB.Cross.
			TapCardTestsB.Cross(cross, ui, run);
		}
	}

	[Fact]
	public void SafeToCrossTheRodeHoldsTheRoadThePeopleAndTheCarsWhileTheMoviePlaysAgainAfterAResetMidCrossing()
	{
		HostScene.Build();
		GameObject card = HostScene.Card("SafeToCrossTheRode");
		card.transform.parent.name = "BS0213MK2017VKPO_Holder";
		SafeToCrossTheRode cross = TapCardTestsB.Crossing(card);
		Plane(card.transform.parent, "BS0213MK2017VKPO.mp4", 1000);
		GameObject[] moving = { cross.Roads[0], cross.anims[0].gameObject, cross.cars[0], cross.cars[2] };
		// World positions are taken before activation, so the last loop compares with where the
		// road, the first animated figure and two cars started.
		Vector3[] start = System.Array.ConvertAll(moving, m => m.transform.position);
		card.SetActive(true);
		SegmentPlays(card, 1);
		Assert.True(CardKit.RunUntil(() => cross.rings[0].activeSelf, 2));
		// Taps go to the rings' parents.
		HostScene.Tap(cross.rings[0].transform.parent.gameObject);
		HostScene.Tap(cross.rings[4].transform.parent.gameObject);
		Engine.Run(1);
		cross.ResetAll();
		Engine.Run(0.5f);
		Assert.Equal(Hide, card.layer);
		// While the movie plays again, each moving object must be back at its recorded start.
		for (int i = 0; i < moving.Length; i++)
			Assert.Equal(start[i], moving[i].transform.position);
	}
}
