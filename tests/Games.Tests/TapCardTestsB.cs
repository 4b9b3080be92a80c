/*
 * Runs each tap card component without a movie in a simulated host scene, checking which clip
 * plays on the two ARVoice channels and how often AppUI has recorded "ReGame(true)". Builder
 * helpers add the child objects and fields a card uses to an inactive card and pass it to
 * CardKit.Fill. Each test calls HostScene.Build first, builds its card, and only then activates
 * it. It then steps time with Engine.Frame, Engine.Run and CardKit.RunUntil while tapping or
 * dragging objects, asserting the state after each step.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// The tap-through cards Pat, PhysicalMachine, Secret, StopCar, TakePhoto, Energy and
/// SafeToCrossTheRode, each run without a movie along its shortest path to ReGame(true).
/// </summary>
public class TapCardTestsB
{
	/// <summary>The clip playing on the ARVoice channel, or null.</summary>
	internal static string Heard(int channel)
	{
		// The channel is an index into the AudioSources on ARVoice, so a channel past the last
		// source throws. A source that has stopped reports null, which is how tests assert that a
		// channel is silent.
		AudioSource source = GameObject.Find("ARVoice").GetComponents<AudioSource>()[channel];
		return source.isPlaying ? source.clip.name : null;
	}

	internal static int Ends(AppUI ui)
	{
		// Counts exact matches instead of using Contains, so a test can tell a single end from a
		// repeated one.
		return ui.messages.FindAll(m => m == "ReGame(true)").Count;
	}

	/// <summary>Presses on the item, moves the mouse onto each target in turn, releases.</summary>
	static void Drag(GameObject item, params GameObject[] onto)
	{
		// One press covers the whole drag. A frame passes before the first move, and the pointer
		// then rests on each target for 0.2 s in the given order.
		Engine.Press(Camera.main.WorldToScreenPoint(item.transform.position));
		Engine.Frame(1f / 30);
		foreach (GameObject target in onto)
		{
			Engine.Move(Camera.main.WorldToScreenPoint(target.transform.position));
			Engine.Run(0.2f);
		}
		// A frame follows the release, so the card has handled it before the caller asserts.
		Engine.Release();
		Engine.Frame(1f / 30);
	}

	/// <summary>
	/// A plain child with a trigger BoxCollider and no other component, used as a drop spot for
	/// dragged items.
	/// </summary>
	static GameObject Trigger(Transform parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent);
		go.transform.localPosition = localPosition;
		go.AddComponent<BoxCollider>().isTrigger = true;
		return go;
	}

	/// <summary>The boy with his dog, the spray can and four messes; the card stays inactive.</summary>
	internal static Pat DogWalk(GameObject card)
	{
		// The dog and the boy are tappable children of an animated pair, and the can gets a
		// Rigidbody and a ControllerCup so it can be dragged.
		Transform t = card.transform;
		card.AddComponent<WindZone>();
		GameObject pair = HostScene.Child(t, "color mesh/zhuxiaopang&gou_01");
		pair.AddComponent<Animator>();
		HostScene.Tappable(pair.transform, "ar05_gou_01", new Vector3(-2, 2, 0));
		HostScene.Tappable(pair.transform, "zhuxiaopang_01", new Vector3(-5, 2, 0));
		GameObject can = HostScene.Tappable(t, "mesh/ar05_penhu_01", new Vector3(-4, -1, 0));
		can.AddComponent<Rigidbody>();
		can.AddComponent<ControllerCup>();
		Pat pat = card.AddComponent<Pat>();
		pat.Arrows = new GameObject[4];
		pat.stones = new GameObject[4];
		pat.gases = new GameObject[4];
		// The messes sit at x -2, 0, 2 and 4 (2*i-2) at y -3. Arrows, stones and gases share index
		// i, so entry i of each array belongs to mess i.
		for (int i = 0; i < 4; i++)
		{
			GameObject mess = Trigger(t, "dogshit", new Vector3(2 * i - 2, -3, 0));
			pat.Arrows[i] = HostScene.Child(mess.transform, "Arrows");
			pat.stones[i] = HostScene.Child(mess.transform, "stone");
			pat.gases[i] = HostScene.Child(mess.transform, "gas");
		}
		return CardKit.Fill(pat, 7);
	}

	[Fact]
	public void PatRunsTheDogThenSpraysTheFourMessesAway()
	{
		AppUI ui = HostScene.Build();
		Pat pat = DogWalk(HostScene.Card("Pat"));
		Transform pair = pat.transform.Find("color mesh/zhuxiaopang&gou_01");
		GameObject dog = pair.Find("ar05_gou_01").gameObject, boy = pair.Find("zhuxiaopang_01").gameObject;
		GameObject can = pat.transform.Find("mesh/ar05_penhu_01").gameObject;
		// Each stone's parent is the mess trigger, so this collects the four drop spots in index
		// order for one drag.
		GameObject[] messes = Array.ConvertAll(pat.stones, s => s.transform.parent.gameObject);
		pat.gameObject.SetActive(true);
		Engine.Frame(1f / 30);
		Assert.Equal("clips6", Heard(1));

		HostScene.Tap(dog);
		Assert.Equal("clips0", Heard(0));
		// The boy is tapped while the dog still runs: he waits for the fall.
		HostScene.Tap(boy);
		Assert.Equal("clips0", Heard(0));
		// The second boy tap is only made once ring 1 shows, within 6 s of the dog tap.
		Assert.True(CardKit.RunUntil(() => pat.rings[1].activeSelf, 6));
		HostScene.Tap(boy);
		Assert.True(CardKit.RunUntil(() => pat.rings[2].activeSelf, 4));
		// Arrows[3] is the last mess's arrow, and it is shown before the can is used.
		Assert.True(pat.Arrows[3].activeSelf);
		// Tapping the can without dragging it must not end the card.
		HostScene.Tap(can);
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		// A single drag passes over all four messes: every stone turns on and every arrow turns
		// off before the end comes.
		Drag(can, messes);
		Assert.All(pat.stones, s => Assert.True(s.activeSelf));
		Assert.All(pat.Arrows, a => Assert.False(a.activeSelf));
		Assert.True(CardKit.RunUntil(() => Ends(ui) == 1, 4));
		Assert.Equal("clips5", Heard(0));
		Assert.Null(Heard(1));
	}

	[Fact]
	public void PatResetAfterTheBoyIsTappedPutsThePairBackToStay()
	{
		HostScene.Build();
		Pat pat = DogWalk(HostScene.Card("Pat"));
		Transform pair = pat.transform.Find("color mesh/zhuxiaopang&gou_01");
		// The pair's world position is taken before activation and is the reference after the
		// reset.
		Vector3 start = pair.position;
		pat.gameObject.SetActive(true);
		HostScene.Tap(pair.Find("ar05_gou_01").gameObject);
		Assert.True(CardKit.RunUntil(() => pat.rings[1].activeSelf, 6));
		HostScene.Tap(pair.Find("zhuxiaopang_01").gameObject);
		// The reset comes straight after the boy tap, while that step is still pending. Two
		// seconds later the pair must be back at its start and the first stone hidden.
		pat.ResetAll();
		Engine.Run(2);
		Assert.Equal(start, pair.position);
		Assert.False(pat.stones[0].activeSelf);
	}

	/// <summary>The truck, the tree and the card's fields; the card stays inactive.</summary>
	internal static PhysicalMachine Machine(GameObject card)
	{
		card.AddComponent<WindZone>();
		// Only the truck is animated and only the tree is tappable; the test adds the rubbish
		// button and container itself.
		HostScene.Child(card.transform, "color mesh/AR08_che_00").AddComponent<Animator>();
		HostScene.Tappable(card.transform, "ar08_shu", new Vector3(-3, 2, 0));
		return CardKit.Fill(card.AddComponent<PhysicalMachine>(), 6);
	}

	[Fact]
	public void PhysicalMachineDropsLeavesCleansThemUpAndEndsWhenTheTruckHasCrossed()
	{
		AppUI ui = HostScene.Build();
		PhysicalMachine machine = Machine(HostScene.Card("PhysicalMachine"));
		Transform truck = machine.transform.Find("color mesh/AR08_che_00");
		// The truck starts at x -4, so it crosses x 6 after 20 s.
		truck.localPosition = new Vector3(-4, 0, 0);
		// The button and container are added after Machine but before activation, so they exist
		// when the card starts.
		GameObject button = HostScene.Tappable(machine.transform, "rubbishButton", new Vector3(3, 2, 0));
		GameObject container = HostScene.Tappable(machine.transform, "container", new Vector3(0, -2, 0));
		machine.gameObject.SetActive(true);
		Engine.Frame(1f / 30);
		Assert.Equal("clips0", Heard(0));
		Assert.Equal("clips5", Heard(1));
		// The child count taken here lets the tree tap be checked to add exactly three children.
		int parts = machine.transform.childCount;
		CardKit.Listen();
		HostScene.Tap(GameObject.Find("ar08_shu"));
		Assert.Equal("clips1", Heard(0));
		Assert.Equal(parts + 3, machine.transform.childCount);
		// Ring 1 must show within 6.1 s of the tree tap.
		Assert.True(CardKit.RunUntil(() => machine.rings[1].activeSelf, 6.1f));
		// The tree prompt is not heard again once the tree has been tapped.
		Assert.Equal(new[] { "clips1" }, CardKit.heard);
		HostScene.Tap(button);
		Assert.Equal("clips2", Heard(0));
		Animator anim = truck.GetComponent<Animator>();
		// The button tap sets ToClean on the truck's animator.
		Assert.True(anim.GetBool("ToClean"));
		// The controller asset's ToClean transition takes layer 1 to "clean"; the truck drives on
		// with "move" on the base layer.
		anim.Play("clean", 1);
		// Within 2.5 s the first leaf is reparented to targetPos. Every other leaf must have moved
		// too, ToClean must be cleared, and the base layer must stay in "move".
		Assert.True(CardKit.RunUntil(() => machine.leaves[0].transform.parent == machine.targetPos, 2.5f));
		Assert.All(machine.leaves, l => Assert.Same(machine.targetPos, l.transform.parent));
		Assert.True(anim.GetCurrentAnimatorStateInfo(0).IsName("move"));
		Assert.False(anim.GetBool("ToClean"));
		Assert.True(CardKit.RunUntil(() => machine.rings[2].activeSelf, 6.5f));
		HostScene.Tap(container);
		Assert.Equal("clips3", Heard(0));
		Assert.All(machine.manures, m => Assert.True(m.activeSelf));
		// The limit is whatever time remains until Time.time reaches 19.5, so no end may come
		// before that. It must then come within one more second, when the truck is past x 6: 10
		// units in the 20 s of the comment above.
		Assert.False(CardKit.RunUntil(() => Ends(ui) > 0, 19.5f - Time.time));
		Assert.True(CardKit.RunUntil(() => Ends(ui) == 1, 1));
		Assert.True(truck.localPosition.x > 6);
		Assert.Equal("clips4", Heard(0));
		Assert.Null(Heard(1));
	}

	/// <summary>The pair, the ball, the hats (the second one draggable) and the child; the card stays inactive.</summary>
	internal static Secret Hats(GameObject card)
	{
		Transform t = card.transform;
		// The second hat is tappable, with a Rigidbody and ControllerCup for dragging. hat0 is a
		// plain child, and xiaohai001 is the drop trigger.
		HostScene.Child(t, "mesh/ar06_baby").AddComponent<Animator>();
		GameObject shapi = HostScene.Child(t, "mesh/ar6_shapi");
		shapi.AddComponent<Animator>();
		HostScene.Tappable(shapi.transform, "shaxiaopi_01", new Vector3(-3, 0, 0));
		HostScene.Tappable(t, "color mesh/ar06_qiu", new Vector3(3, 0, 0));
		GameObject hat = HostScene.Tappable(t, "hat", new Vector3(0, 2, -0.3f));
		hat.AddComponent<Rigidbody>();
		hat.AddComponent<ControllerCup>();
		Trigger(t, "xiaohai001", new Vector3(0, -3, 0));
		Secret secret = card.AddComponent<Secret>();
		// Index 0 is the fixed hat and index 1 the draggable one; the tests use secret.hat[1].
		secret.hat = new[] { HostScene.Child(t, "hat0").transform, hat.transform };
		return CardKit.Fill(secret, 7);
	}

	[Fact]
	public void SecretOpensTheHatsDragsOneOntoTheChildAndRollsTheBall()
	{
		AppUI ui = HostScene.Build();
		Secret secret = Hats(HostScene.Card("Secret"));
		Transform t = secret.transform;
		GameObject pi = t.Find("mesh/ar6_shapi/shaxiaopi_01").gameObject, ball = t.Find("color mesh/ar06_qiu").gameObject;
		GameObject hat = secret.hat[1].gameObject, child = t.Find("xiaohai001").gameObject;
		secret.gameObject.SetActive(true);
		Engine.Frame(1f / 30);
		Assert.Equal("clips0", Heard(0));
		Assert.Equal("clips6", Heard(1));

		// Ring 0 appears on its own within 9 s of activation, before anything is tapped.
		Assert.True(CardKit.RunUntil(() => secret.rings[0].activeSelf, 9));
		HostScene.Tap(pi);
		Assert.True(CardKit.RunUntil(() => secret.rings[1].activeSelf, 6));
		Drag(hat, child);
		// Dropping the hat on the child hides the arrow at once, before the hat is tapped.
		Assert.False(secret.Arrow.activeSelf);
		HostScene.Tap(hat);
		Assert.Equal("clips2", Heard(0));
		Assert.True(CardKit.RunUntil(() => secret.rings[2].activeSelf, 6));
		HostScene.Tap(ball);
		Assert.Equal("clips3", Heard(0));
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		Assert.True(CardKit.RunUntil(() => Ends(ui) == 1, 3));
		// At the end the ball must be within 0.01 of targetPos.
		Assert.True(Vector3.Distance(ball.transform.position, secret.targetPos.transform.position) < 0.01f);
		Assert.Equal("clips5", Heard(0));
	}

	[Fact]
	public void SecretDropsTheStepPendingAtResetAndKeepsTheHatWhereItIsPlaced()
	{
		AppUI ui = HostScene.Build();
		Secret secret = Hats(HostScene.Card("Secret"));
		Transform t = secret.transform;
		GameObject pi = t.Find("mesh/ar6_shapi/shaxiaopi_01").gameObject, hat = secret.hat[1].gameObject;
		secret.gameObject.SetActive(true);
		Assert.True(CardKit.RunUntil(() => secret.rings[0].activeSelf, 9));
		HostScene.Tap(pi);
		// The reset comes right after the tap. Six seconds later ring 1 is still hidden, so the
		// step that tap scheduled was dropped.
		secret.ResetAll();
		Engine.Run(6);
		Assert.False(secret.rings[1].activeSelf);

		// The hat is dragged onto the child before its ring shows; it is placed when the ring shows.
		Assert.True(CardKit.RunUntil(() => secret.rings[0].activeSelf, 3));
		HostScene.Tap(pi);
		// Dragging 1.5 s after the tap puts the drop before ring 1, which needed up to 6 s in the
		// other test.
		Engine.Run(1.5f);
		Drag(hat, t.Find("xiaohai001").gameObject);
		Assert.True(CardKit.RunUntil(() => !secret.Arrow.activeSelf, 4));
		Assert.True(secret.rings[1].activeSelf);
		// The exact local position the placed hat takes. It is checked again after the end to show
		// the hat stays there.
		Vector3 placed = new Vector3(-0.171f, -0.027f, 0);
		Assert.Equal(placed, hat.transform.localPosition);
		HostScene.Tap(hat);
		Assert.True(CardKit.RunUntil(() => secret.rings[2].activeSelf, 6));
		HostScene.Tap(t.Find("color mesh/ar06_qiu").gameObject);
		Assert.True(CardKit.RunUntil(() => Ends(ui) == 1, 3));
		Engine.Frame(1f / 30);
		Assert.Equal(placed, hat.transform.localPosition);
	}

	[Fact]
	public void StopCarStopsTheCarsAndTheFatherWalksOff()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("StopCar");
		Transform t = card.transform;
		// The father and son are animated. The kid and the line are the tap targets, and the two
		// cars sit at x -1 and -2, y 2.
		Animator father = HostScene.Child(t, "mesh/zhubaba_01").AddComponent<Animator>();
		GameObject son = HostScene.Child(t, "mesh/ar11_zhuxiaopang01");
		son.AddComponent<Animator>();
		GameObject kid = HostScene.Tappable(son.transform, "zhuxiaopang_01", new Vector3(3, 0, 0));
		GameObject line = HostScene.Tappable(t, "Line001", new Vector3(-3, -2, 0));
		StopCar stop = card.AddComponent<StopCar>();
		stop.cars = new Animator[2];
		for (int i = 0; i < 2; i++)
		{
			stop.cars[i] = HostScene.Child(t, "car" + i).AddComponent<Animator>();
			stop.cars[i].transform.localPosition = new Vector3(-1 - i, 2, 0);
		}
		CardKit.Fill(stop, 6);
		card.SetActive(true);

		Assert.True(CardKit.RunUntil(() => stop.rings[0].activeSelf, 2));
		Assert.True(stop.ZhuFather.activeSelf);
		HostScene.Tap(line);
		// Tapping the line hides FatherPhoto at once and starts clips0.
		Assert.False(stop.FatherPhoto.activeSelf);
		Assert.Equal("clips0", Heard(0));
		Assert.True(CardKit.RunUntil(() => stop.rings[1].activeSelf, 3));
		HostScene.Tap(kid);
		// After the kid tap the first car is deactivated within 4 s.
		Assert.True(CardKit.RunUntil(() => !stop.cars[0].gameObject.activeSelf, 4));
		Assert.Equal("clips2", Heard(0));
		// A further second without the end shows the card waits on the father's animator state,
		// which the next step sets.
		Engine.Run(1);
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		// The controller asset's PutIn -> walk transition.
		father.Play("walk");
		Assert.True(CardKit.RunUntil(() => Ends(ui) == 1, 3));
		Assert.Equal("clips4", Heard(0));
		Assert.Null(Heard(1));
	}

	/// <summary>The girl, the camera and the photo with its flash; the card stays inactive.</summary>
	internal static TakePhoto Photo(GameObject card)
	{
		Transform t = card.transform;
		// The girl is tappable, and her Animator is the only entry of anims. The flash Light sits
		// under "photo", which the test expects to be hidden at start.
		GameObject girl = HostScene.Tappable(t, "tumeimei_01", new Vector3(-2, 0, 0));
		HostScene.Tappable(t, "ar16_zhaoxiangji", new Vector3(2, 0, 0));
		HostScene.Child(t, "photo/flash").AddComponent<Light>();
		TakePhoto photo = card.AddComponent<TakePhoto>();
		photo.anims = new[] { girl.AddComponent<Animator>() };
		return CardKit.Fill(photo, 5);
	}

	[Fact]
	public void TakePhotoTalksToTheGirlThenFlashesTheCamera()
	{
		AppUI ui = HostScene.Build();
		TakePhoto photo = Photo(HostScene.Card("TakePhoto"));
		GameObject girl = photo.anims[0].gameObject, camera = photo.transform.Find("ar16_zhaoxiangji").gameObject;
		Light flash = photo.transform.Find("photo/flash").GetComponent<Light>();
		photo.gameObject.SetActive(true);
		Engine.Frame(1f / 30);
		Assert.Equal("clips4", Heard(1));
		Assert.False(photo.photo.activeSelf);

		HostScene.Tap(girl);
		Assert.Equal("clips0", Heard(0));
		// The girl tap switches her animator straight to "talk" on the base layer.
		Assert.True(photo.anims[0].GetCurrentAnimatorStateInfo(0).IsName("talk"));
		Assert.True(CardKit.RunUntil(() => photo.rings[1].activeSelf, 9));
		HostScene.Tap(camera);
		// The camera tap shows the photo at once, and the end follows within 3 s with the flash
		// intensity back at 0.
		Assert.True(photo.photo.activeSelf);
		Assert.Equal("clips1", Heard(0));
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		Assert.True(CardKit.RunUntil(() => Ends(ui) == 1, 3));
		Assert.Equal(0, flash.intensity);
		Assert.Equal("clips3", Heard(0));
		Assert.Null(Heard(1));
	}

	[Fact]
	public void TakePhotoWaitsQuietlyForTheMovieAgainAfterAReset()
	{
		HostScene.Build();
		GameObject card = HostScene.Card("TakePhoto");
		// The holder name and the plane's file share the same stem, so this card has a movie,
		// unlike the other tests.
		card.transform.parent.name = "BS0216MK2017FGHJ_Holder";
		TakePhoto photo = Photo(card);
		MoviePathTests.Plane(card.transform.parent, "BS0216MK2017FGHJ.mp4", 2000);
		card.SetActive(true);
		// Channel 0 plays clips2 within 2.5 s of activation.
		Assert.True(CardKit.RunUntil(() => Heard(0) == "clips2", 2.5f));
		// One second after the reset, channel 0 is silent, and a tap on the girl must not start a
		// clip.
		photo.ResetAll();
		Engine.Run(1);
		Assert.Null(Heard(0));
		HostScene.Tap(photo.anims[0].gameObject);
		Assert.Null(Heard(0));
	}

	[Fact]
	public void EnergyRunsTheFourWeatherButtonsAndTheBusArrives()
	{
		AppUI ui = HostScene.Build();
		Energy energy = Weather(HostScene.Card("Energy"));
		energy.gameObject.SetActive(true);
		Engine.Frame(1f / 30);
		Assert.Equal("clips0", Heard(0));
		Assert.Equal("clips7", Heard(1));

		// The buttons are tapped after 16.5 s, in the order thunder, rain, haze, rubbish.
		Engine.Run(16.5f);
		foreach (SphereCollider button in energy.buttons)
			HostScene.Tap(button.gameObject);
		// The taps leave the lamp lit, threeAnim[1] active, the scene light at intensity 1, the
		// first rubbish under rubbishTarget and clips5 playing.
		Assert.True(energy.lights[1].GetComponent<Light>().enabled);
		Assert.True(energy.threeAnim[1].activeSelf);
		Assert.Equal(1, GameObject.Find("Directional light").GetComponent<Light>().intensity);
		Assert.Equal(energy.rubbishTarget.transform, energy.rubbish[0].transform.parent);
		Assert.Equal("clips5", Heard(0));
		// With every button pressed the bus stops at x 3.2 (69.5 s), not at 3.5 (72.5 s).
		Assert.False(CardKit.RunUntil(() => Ends(ui) > 0, 69.2f - Time.time));
		Assert.True(CardKit.RunUntil(() => Ends(ui) == 1, 1));
		Assert.Equal("clips6", Heard(0));
		Assert.Null(Heard(1));
		// Once the end clip is over, the filler prompt stays silent.
		Assert.True(CardKit.RunUntil(() => Heard(0) == null, 3));
		// Ten seconds of silence after the end clip shows no clip starts again.
		Assert.False(CardKit.RunUntil(() => Heard(0) != null, 10));
	}

	/// <summary>The bus, a lamp, the gas and the four weather buttons with the card's fields; the card stays inactive.</summary>
	internal static Energy Weather(GameObject card)
	{
		// The light is created at the scene root, not under the card, and the test finds it by
		// name.
		new GameObject("Directional light").AddComponent<Light>();
		Transform t = card.transform;
		HostScene.Child(t, "color mesh/ar04_che").AddComponent<Animator>();
		Energy energy = card.AddComponent<Energy>();
		// lights[0] is null; only lights[1], the lamp, gets a Light.
		energy.lights = new[] { null, HostScene.Child(t, "lamp") };
		energy.lights[1].AddComponent<Light>();
		energy.gases = new[] { HostScene.Child(t, "gas") };
		energy.gases[0].AddComponent<ParticleSystem>();
		string[] names = { "thunderButton", "rainButton", "hazeButton", "rubbishButton" };
		energy.buttons = new SphereCollider[4];
		for (int i = 0; i < 4; i++)
		{
			energy.buttons[i] = HostScene.Child(t, names[i]).AddComponent<SphereCollider>();
			// The buttons sit at x -4.5, -1.5, 1.5 and 4.5 (3*i-4.5), at y 3.
			energy.buttons[i].transform.localPosition = new Vector3(3 * i - 4.5f, 3, 0);
		}
		return CardKit.Fill(energy, 8);
	}

	/// <summary>Cars, walkers, the light box and the floor with their rings; the card stays inactive.</summary>
	internal static SafeToCrossTheRode Crossing(GameObject card)
	{
		Transform t = card.transform;
		SafeToCrossTheRode cross = card.AddComponent<SafeToCrossTheRode>();
		cross.cars = new GameObject[3];
		cross.anims = new Animator[4];
		cross.Roads = new[] { HostScene.Child(t, "road0"), HostScene.Child(t, "road1") };
		cross.rings = new GameObject[5];
		for (int i = 0; i < 3; i++)
			cross.cars[i] = HostScene.Child(t, "car" + i);
		for (int i = 0; i < 4; i++)
			cross.anims[i] = HostScene.Child(t, "walker" + i).AddComponent<Animator>();
		foreach (GameObject car in cross.cars)
			car.AddComponent<Animator>();
		// Only the first car and the first walker get a non-zero position.
		cross.cars[0].transform.localPosition = new Vector3(-1, 0, 0);
		cross.anims[0].transform.localPosition = new Vector3(0, -1, 1.5f);
		for (int i = 0; i < 5; i++)
			cross.rings[i] = HostScene.Child(HostScene.Tappable(t, i < 4 ? "lightBox" : "floor", new Vector3(i < 4 ? -3 : 3, 2, 0)).transform, "ring" + i);
		return CardKit.Fill(cross, 16);
	}

	/// <summary>Taps the light box while its ring shows, then the floor; the walkers cross.</summary>
	internal static void Cross(SafeToCrossTheRode cross, AppUI ui, int ended)
	{
		// ended is the end count expected after this crossing, so the check before the floor tap
		// expects one fewer.
		Assert.True(CardKit.RunUntil(() => cross.rings[0].activeSelf, 2));
		HostScene.Tap(cross.rings[0].transform.parent.gameObject);
		// Tapping the light box shows the floor ring and turns on lights[0], and the floor can be
		// tapped right away.
		Assert.True(cross.rings[4].activeSelf);
		Assert.True(cross.lights[0].activeSelf);
		HostScene.Tap(cross.rings[4].transform.parent.gameObject);
		Assert.Equal("clips0", Heard(0));
		Assert.Equal(ended - 1, Ends(ui));
		// The end must come within 6 s of the floor tap.
		Assert.True(CardKit.RunUntil(() => Ends(ui) == ended, 6));
		Assert.Equal("clips2", Heard(0));
		Assert.Null(Heard(1));
	}

	[Fact]
	public void SafeToCrossTheRodeWaitsForTheLightThenWalksThePeopleOver()
	{
		AppUI ui = HostScene.Build();
		SafeToCrossTheRode cross = Crossing(HostScene.Card("SafeToCrossTheRode"));
		cross.gameObject.SetActive(true);
		Engine.Frame(1f / 30);
		Assert.Equal("clips3", Heard(1));
		Cross(cross, ui, 1);
	}

	[Fact]
	public void SafeToCrossTheRodeDrivesTheCarsAlongItsRoadWhenThePageIsTurned()
	{
		HostScene.Build();
		SafeToCrossTheRode cross = Crossing(HostScene.Card("SafeToCrossTheRode"));
		// The card is turned 90 degrees about y before activation.
		cross.transform.localRotation = Quaternion.Euler(0, 90, 0);
		cross.gameObject.SetActive(true);
		Engine.Run(1);
		// After one second the first car has gone from local x -1 to about -0.1, rounded to one
		// place, while its local z stays 0 to three places.
		Assert.Equal(-0.1f, cross.cars[0].transform.localPosition.x, 1);
		Assert.Equal(0, cross.cars[0].transform.localPosition.z, 3);
	}
}
