/*
 * Each test builds its card through Make, which also sets the static ui read by Ended. It then
 * runs simulated time and reads the card's state from three places: its own AudioSource, the first
 * AudioSource on ARVoice through Voice, and the AppUI message list. Earth and Food set up the
 * cards that two tests share, handing scene objects back through an array or out parameters. The
 * end of a round is pinned to a narrow window: a fixed run that must not end it, then a short
 * RunUntil that must. The reset tests check that ResetAll cancels what the round had already
 * started.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The cards that add their own AudioSources (RoadAR, EarthAR, TeethAR, FoodSafetyCtr), each run
/// as the app would up to the play-again prompt, and FoodSafetyCtr's fresh and expired foods.
/// </summary>
public class OwnSoundCardTestsC
{
	/// <summary>
	/// Set anew by each Make call and read by Ended, so Ended sees the scene of the latest Make.
	/// </summary>
	static AppUI ui;

	/// <summary>The host scene, the card's own scene, its fields filled, then the card wakes.</summary>
	static T Make<T>(Action<Transform> scene, Action<T> fields = null) where T : MonoBehaviour
	{
		ui = HostScene.Build();
		// scene runs before AddComponent, so the objects the card looks for already exist; fields
		// runs after it, for values set directly on the card.
		GameObject go = HostScene.Card(typeof(T).Name);
		scene(go.transform);
		T card = go.AddComponent<T>();
		if (fields != null)
			fields(card);
		CardKit.Fill(card);
		go.SetActive(true);
		return card;
	}

	static bool Ended() { return ui.messages.Contains("ReGame(true)"); }

	/// <summary>
	/// Only the first AudioSource on ARVoice is read; its clip is the last one assigned, whether or
	/// not it is still playing.
	/// </summary>
	static AudioClip Voice() { return GameObject.Find("ARVoice").GetComponents<AudioSource>()[0].clip; }

	[Fact]
	public void RoadARCarsMeetThenTheBuildingTapEndsTheRound()
	{
		GameObject right = null, left = null, building = null;
		RoadAR c = Make<RoadAR>(t =>
		{
			HostScene.Child(t, "color mesh");
			// The cars start 6 units apart at one height and move towards each other; car1 gets a
			// trigger collider and a gravity-free Rigidbody, which Unity needs to report their
			// contact as a trigger.
			right = HostScene.Tappable(t, "car1", new Vector3(-3, -3, 0));
			left = HostScene.Tappable(t, "car2", new Vector3(3, -3, 0));
			right.AddComponent<MoveRight>();
			left.AddComponent<MoveLeft>();
			right.GetComponent<BoxCollider>().isTrigger = true;
			right.AddComponent<Rigidbody>().useGravity = false;
			building = HostScene.Tappable(t, "building_01", new Vector3(0, 3, 0));
		});
		Engine.Run(2);
		// By 2 s the cars have met: the voice is clips[3], the car_01 and car_02 clones sit under
		// color mesh, and both movers report isStop.
		Assert.Equal(c.clips[3], Voice());
		Transform spawned = GameObject.Find("color mesh").transform;
		Assert.NotNull(spawned.Find("car_01(Clone)"));
		Assert.NotNull(spawned.Find("car_02(Clone)"));
		Assert.True(right.GetComponent<MoveRight>().isStop && left.GetComponent<MoveLeft>().isStop);
		Assert.True(CardKit.RunUntil(() => c.roadClick.activeSelf, 17));
		// The building tap hides roadClick and sets the voice to clips[1]; within 7 s the card's
		// own source plays carClip while the voice moves on to clips[2].
		HostScene.Tap(building);
		Assert.False(c.roadClick.activeSelf);
		Assert.Equal(c.clips[1], Voice());
		AudioSource car = c.GetComponent<AudioSource>();
		Assert.True(CardKit.RunUntil(() => car.isPlaying, 7));
		Assert.Equal(c.carClip, car.clip);
		Assert.Equal(c.clips[2], Voice());
		// 18 s later the round has not ended; the end comes within 1.5 s, with clips[0] on the
		// voice and the car sound stopped.
		Engine.Run(18);
		Assert.False(Ended());
		Assert.True(CardKit.RunUntil(Ended, 1.5f));
		Assert.Equal(c.clips[0], Voice());
		Assert.False(car.isPlaying);
	}

	[Fact]
	public void RoadARResetSoonAfterTheBuildingTapDropsThatRoundsCarSoundAndEnd()
	{
		GameObject building = null;
		RoadAR c = Make<RoadAR>(t =>
		{
			// Here the four cars are plain children with no colliders or Rigidbody, unlike the
			// previous test.
			HostScene.Child(t, "car1").AddComponent<MoveRight>();
			HostScene.Child(t, "car4").AddComponent<MoveRight>();
			HostScene.Child(t, "car2").AddComponent<MoveLeft>();
			HostScene.Child(t, "car3").AddComponent<MoveLeft>();
			building = HostScene.Tappable(t, "building_01", new Vector3(0, 3, 0));
		});
		// At 18.5 s the building tap puts the card in state 1. A reset 3 s later must leave no car
		// sound 4 s on and bring the voice back to clips[3]. It must also give no end in the next
		// 20 s and leave roadClick showing again.
		Engine.Run(18.5f);
		HostScene.Tap(building);
		Assert.Equal(1, c.state);
		Engine.Run(3);
		c.ResetAll();
		Engine.Run(4);
		Assert.False(c.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(c.clips[3], Voice());
		Engine.Run(20);
		Assert.False(Ended());
		Assert.True(c.roadClick.activeSelf);
	}

	/// <summary>EarthAR on its page; areas are the land, the grass and the farm to tap.</summary>
	static EarthAR Earth(GameObject[] areas)
	{
		// The areas array carries the tappables out of the lambda, because a C# lambda cannot
		// assign an out parameter.
		return Make<EarthAR>(t =>
		{
			// These three objects sit at the scene root rather than under the card; the test finds
			// them again with GameObject.Find.
			new GameObject("Earth_Effect");
			new GameObject("smoke_grass").AddComponent<ParticleSystem>();
			new GameObject("smoke_fram").AddComponent<ParticleSystem>();
			areas[0] = HostScene.Tappable(t, "land_di", new Vector3(-3, 0, 0));
			areas[1] = HostScene.Tappable(t, "grass", Vector3.zero);
			areas[2] = HostScene.Tappable(t, "color_farm", new Vector3(3, 0, 0));
			foreach (string animal in new[] { "elepahnt", "lion", "impala" })
				CardKit.Anim(HostScene.Child(t, animal), 1, "run", "idle");
			// The three houses start hidden, so the farm tap showing them can be checked.
			foreach (string house in new[] { "houce_ocean", "houce_grass", "houce_farm" })
				HostScene.Child(t, house).SetActive(false);
		});
	}

	[Fact]
	public void EarthARThreeAreasTappedThenTheIdlePromptEndsTheRound()
	{
		GameObject[] areas = new GameObject[3];
		EarthAR c = Earth(areas);
		GameObject land = areas[0], grass = areas[1], farm = areas[2];
		Engine.Run(1);
		// The camera lock comes 1 s in; by then the own source plays clips[7] and the voice
		// clips[0], with xuanqu1 and Earth_Effect present.
		c.SetLockCamera(true);
		AudioSource own = c.GetComponent<AudioSource>();
		Assert.True(own.isPlaying);
		Assert.Equal(c.clips[7], own.clip);
		Assert.Equal(c.clips[0], Voice());
		Assert.True(c.xuanqu1.activeSelf && GameObject.Find("Earth_Effect") != null);
		// Each tap sets the next voice clip. The land gives clips[4], and the grass gives clips[1]
		// with the elephant running and the grass smoke playing. The farm gives clips[2], with all
		// three houses shown and every xuanqu pointer hidden.
		HostScene.Tap(land);
		Assert.Equal(c.clips[4], Voice());
		HostScene.Tap(grass);
		Assert.Equal(c.clips[1], Voice());
		Assert.True(c.elepahnt.GetComponent<Animation>().IsPlaying("run"));
		Assert.True(GameObject.Find("smoke_grass").GetComponent<ParticleSystem>().isPlaying);
		HostScene.Tap(farm);
		Assert.Equal(c.clips[2], Voice());
		Assert.True(c.houce_ocean.activeSelf && c.houce_grass.activeSelf && c.houce_farm.activeSelf);
		Assert.False(c.xuanqu1.activeSelf || c.xuanqu2.activeSelf || c.xuanqu3.activeSelf);
		// The end must not come in the 14.5 s after the last tap, but must come within the next
		// second, on clips[6].
		Engine.Run(14.5f);
		Assert.False(Ended());
		Assert.True(CardKit.RunUntil(Ended, 1));
		Assert.Equal(c.clips[6], Voice());
	}

	[Fact]
	public void EarthARAResetSoonAfterTheThreeTapsStopsTheTreeTheAnimalsAndTheIdlePrompt()
	{
		GameObject[] areas = new GameObject[3];
		EarthAR c = Earth(areas);
		Engine.Run(1);
		c.SetLockCamera(true);
		foreach (GameObject area in areas)
			HostScene.Tap(area);
		Engine.Run(1);
		// ResetAll 1 s after the taps must cancel the end, leave color_tree shown at scale 51 and
		// put the elephant back at its local origin.
		c.ResetAll();
		Engine.Run(15);
		Assert.False(Ended());
		Assert.True(c.color_tree.activeSelf);
		Assert.Equal(new Vector3(51, 51, 51), c.color_tree.transform.localScale);
		Assert.Equal(Vector3.zero, c.elepahnt.transform.localPosition);
	}

	[Fact]
	public void TeethARVideoThenTheBrushWipesTheSixGerms()
	{
		GameObject brush = null, tooth = null;
		GameObject[] germs = new GameObject[6];
		TeethAR c = Make<TeethAR>(t =>
		{
			// Plane sits two levels above the card and carries the VideoPlayerBaseBehaviour; the
			// test later expects Plane hidden once the video part is over.
			HostScene.Child(t.parent.parent, "Plane").AddComponent<EasyAR.VideoPlayerBaseBehaviour>();
			brush = HostScene.Child(t, "toothbrush1_02_01");
			brush.AddComponent<TeethMove>();
			tooth = HostScene.Child(t, "Tooth");
			HostScene.Child(tooth.transform, "tooth1_02_01").AddComponent<MeshRenderer>();
			for (int i = 0; i < 6; i++)
				germs[i] = HostScene.Tappable(tooth.transform, "bacteria_02_0" + (i + 1), new Vector3(i - 2.5f, 0, 0));
		});
		// TeethMove.count is static, so it is set back to 0 here and no earlier test's count
		// carries over.
		TeethMove.count = 0;
		Engine.Run(1);
		// OnGameShow puts the tooth on the Hide layer; within 31 s the own source plays
		// teethClip3, Plane is hidden and the tooth is back on the AR layer.
		c.OnGameShow();
		AudioSource own = c.GetComponent<AudioSource>();
		Assert.Equal(LayerMask.NameToLayer("Hide"), tooth.layer);
		Assert.True(CardKit.RunUntil(() => own.isPlaying, 31));
		Assert.Equal(c.teethClip3, own.clip);
		Assert.False(c.plane.activeSelf);
		Assert.Equal(LayerMask.NameToLayer("AR"), tooth.layer);
		// The brush is pressed at its screen point, dragged over each germ 0.1 s apart, then
		// released; each germ must still be shown when the drag reaches it.
		Engine.Press(Camera.main.WorldToScreenPoint(brush.transform.position));
		Engine.Frame(1f / 30);
		foreach (GameObject germ in germs)
		{
			Assert.True(germ.activeSelf);
			Engine.Move(Camera.main.WorldToScreenPoint(germ.transform.position));
			Engine.Run(0.1f);
		}
		Engine.Release();
		Engine.Frame(1f / 30);
		// With all six germs wiped the clip is teethClip2 and the tooth's blue channel is 0.59 to
		// two decimal places.
		Assert.DoesNotContain(germs, g => g.activeSelf);
		Assert.Equal(c.teethClip2, own.clip);
		Assert.Equal(0.59f, GameObject.Find("tooth1_02_01").GetComponent<Renderer>().material.color.b, 2);
		Engine.Run(14.5f);
		Assert.False(Ended());
		Assert.True(CardKit.RunUntil(Ended, 1));
		Assert.Equal(c.teethClip4, own.clip);
	}

	/// <summary>FoodSafetyCtr with three foods; its own AudioSource (the required one) and the scene's "Camera".</summary>
	static FoodSafetyCtr Food(out AudioSource own)
	{
		// The Camera object is made at the scene root; the fields step hands the card's own
		// AudioSource to the private field adu by reflection, before CardKit.Fill runs.
		FoodSafetyCtr c = Make<FoodSafetyCtr>(t => new GameObject("Camera").AddComponent<Camera>(), f =>
		{
			typeof(FoodSafetyCtr).GetField("adu", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, f.GetComponent<AudioSource>());
			f.foods = new GameObject[3];
			// i * 2 + 1 names the foods food_15_01, food_15_03 and food_15_05, placed at x = -2, 0
			// and 2.
			for (int i = 0; i < 3; i++)
				f.foods[i] = HostScene.Tappable(f.transform, "food_15_0" + (i * 2 + 1), new Vector3(i * 2 - 2, 0, 0));
		});
		// source copies own because the RunUntil lambda below cannot capture an out parameter.
		AudioSource source = own = c.GetComponent<AudioSource>();
		Engine.Frame(1f / 30);
		Assert.Equal(c.watchfoodClip, source.clip);
		// The first frame plays watchfoodClip, and the clip named dianyixia follows within 2.1 s.
		Assert.True(CardKit.RunUntil(() => source.clip.name == "dianyixia", 2.1f));
		return c;
	}

	static Animator Ani(FoodSafetyCtr c) { return c.transform.Find("ani").GetComponent<Animator>(); }

	[Fact]
	public void FoodSafetyCtrTheExpiredFoodMakesHimUnwell()
	{
		AudioSource own;
		FoodSafetyCtr c = Food(out own);
		// foods[1] brings eating_15_01 with eat_15 at once, then hungry_15_01 with unWell_15
		// within 1.2 s; the end holds off for 10.5 s and comes within one more second.
		HostScene.Tap(c.foods[1]);
		Assert.False(c.foods[1].activeSelf);
		Assert.True(Ani(c).GetCurrentAnimatorStateInfo(0).IsName("eating_15_01"));
		Assert.Equal("eat_15", own.clip.name);
		Assert.True(CardKit.RunUntil(() => Ani(c).GetCurrentAnimatorStateInfo(0).IsName("hungry_15_01"), 1.2f));
		Assert.Equal("unWell_15", own.clip.name);
		Engine.Run(10.5f);
		Assert.False(Ended());
		Assert.True(CardKit.RunUntil(Ended, 1));
		Assert.Equal(c.againClip, own.clip);
	}

	[Fact]
	public void FoodSafetyCtrAFreshFoodIsEatenAndOnlyAnExpiredOneEndsTheRound()
	{
		AudioSource own;
		FoodSafetyCtr c = Food(out own);
		// foods[0] is eaten and the animator is back in New State after 13 s with no end; tapping
		// foods[2] then ends the round within 12 s.
		HostScene.Tap(c.foods[0]);
		Assert.False(c.foods[0].activeSelf);
		Assert.Equal("eat_15", own.clip.name);
		Engine.Run(13);
		Assert.True(Ani(c).GetCurrentAnimatorStateInfo(0).IsName("New State"));
		Assert.False(Ended());
		HostScene.Tap(c.foods[2]);
		Assert.False(c.foods[2].activeSelf);
		Assert.True(CardKit.RunUntil(() => Ani(c).GetCurrentAnimatorStateInfo(0).IsName("hungry_15_01"), 1.2f));
		Assert.Equal("unWell_15", own.clip.name);
		Assert.True(CardKit.RunUntil(Ended, 12));
		Assert.Equal(c.againClip, own.clip);
	}
}
