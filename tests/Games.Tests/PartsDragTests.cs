/*
 * Drives the drag pieces of the cards with simulated finger input. Each test builds the host
 * scene, places tappable boxes, runs frames through Engine, then asserts what the piece did. Drag
 * turns world points into screen points through a given camera, then presses, moves and releases
 * with frames in between. That way the pieces' per-frame code sees the press, each move and the
 * release. Some tests first zero static counters (TeethMove.count, ControllerCup.dogShitIndex),
 * because static fields keep their values from one test to the next.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The parts that the child drags with a finger.</summary>
public class PartsDragTests
{
	/// <summary>Press on the first point as seen by the camera, move over the others (two frames each), release.</summary>
	static void Drag(Camera cam, Vector3 from, params Vector3[] over)
	{
		// One frame after the press comes before any move. Each point gets two frames, not one, so
		// the piece has more than a single update at each point. The closing frame after Release
		// lets the drop happen before the caller asserts.
		Engine.Press(cam.WorldToScreenPoint(from));
		Engine.Frame(1f / 30);
		foreach (Vector3 p in over)
		{
			Engine.Move(cam.WorldToScreenPoint(p));
			Engine.Frame(1f / 30);
			Engine.Frame(1f / 30);
		}
		Engine.Release();
		Engine.Frame(1f / 30);
	}

	/// <summary>
	/// Drop targets (cans, plate, dogshit) get a trigger collider; dragged items get a solid one.
	/// </summary>
	static GameObject Box(Transform parent, string name, Vector3 local, bool trigger)
	{
		GameObject go = HostScene.Tappable(parent, name, local);
		go.GetComponent<BoxCollider>().isTrigger = trigger;
		return go;
	}

	[Fact]
	public void DumpARSortsTheNineItemsIntoTheirCansAndEndsWithTheLastClip()
	{
		HostScene.Build();
		new GameObject("Canvas");
		GameObject card = HostScene.Card("DumpAR");
		GameObject[] items = new GameObject[9];
		for (int i = 0; i < 9; i++)
		{
			// Items sit one apart along x, from -4 to 4 (i - 4 for i = 0..8). The cans below sit
			// at x -3, 0 and 3 (3 * i - 3), all at y 3.
			items[i] = Box(card.transform, "garbage_06_0" + (i + 1), new Vector3(i - 4, 0, 0), false);
			items[i].AddComponent<Rigidbody>();
		}
		GameObject[] cans = new GameObject[3];
		for (int i = 0; i < 3; i++)
			cans[i] = Box(card.transform, "garbagecan_06_0" + (i + 1), new Vector3(3 * i - 3, 3, 0), true);
		DumpAR dump = card.AddComponent<DumpAR>();
		dump.garbage1 = items[0]; dump.garbage2 = items[1]; dump.garbage3 = items[2];
		dump.garbage4 = items[3]; dump.garbage5 = items[4]; dump.garbage6 = items[5];
		dump.garbage7 = items[6]; dump.garbage8 = items[7]; dump.garbage9 = items[8];
		CardKit.Fill(dump);
		card.SetActive(true);
		Engine.Frame(1f / 30);
		// The hand hint is looked up one frame after the card wakes. Its local position must
		// change within half a second, which shows it is moving.
		Transform hand = card.transform.Find("hand_01(Clone)");
		Vector3 waved = hand.localPosition;
		Engine.Run(0.5f);
		Assert.NotEqual(waved, hand.localPosition);

		AudioSource voice = card.GetComponent<AudioSource>();
		Camera cam = Camera.main;
		Vector3 start = items[0].transform.position;
		// Item 0 belongs in can 0 (rightCan[0]), so dropping it on can 1 is wrong. The expected
		// results are: the hand hides, the first clip plays, the item stays active back at its
		// start, and isWrong shows.
		Drag(cam, start, cans[1].transform.position);
		Assert.False(hand.gameObject.activeSelf);
		Assert.Same(dump.dumpClip1, voice.clip);
		Assert.True(voice.isPlaying);
		Assert.True(items[0].activeSelf);
		Assert.Equal(start, items[0].transform.position);
		Assert.True(DumpAR.isWrong.color.a > 0);
		// The second clip must follow within 3 seconds.
		Assert.True(CardKit.RunUntil(() => voice.clip == dump.dumpClip2 && voice.isPlaying, 3));

		// rightCan[i] is the can each item belongs in. For example, item 4 goes to can 1 at (0, 3,
		// 0).
		int[] rightCan = { 0, 2, 2, 2, 1, 2, 2, 2, 0 };
		for (int i = 0; i < 9; i++)
		{
			// The last clip must not come before every item is sorted.
			Assert.NotSame(dump.dumpClip3, voice.clip);
			// Each drag passes the midpoint between item and can on its way to the can, so the
			// item travels there instead of jumping.
			Drag(cam, items[i].transform.position, (items[i].transform.position + cans[rightCan[i]].transform.position) / 2, cans[rightCan[i]].transform.position);
			Assert.False(items[i].activeSelf, items[i].name);
			// For the ninth item only the final clip is checked, not isRight.
			if (i < 8)
				Assert.True(DumpAR.isRight.color.a > 0);
		}
		Assert.Same(dump.dumpClip3, voice.clip);
		Assert.True(voice.isPlaying);
	}

	[Fact]
	public void TeethMoveHidesAndCountsEachGermTheBrushIsDraggedOver()
	{
		HostScene.Build();
		// count is static, so it is zeroed before the test counts.
		TeethMove.count = 0;
		Camera render = GameObject.Find("RenderCamera").GetComponent<Camera>();
		// This drag goes through RenderCamera, not Camera.main, so that camera is placed at z -10
		// first.
		render.transform.position = new Vector3(0, 0, -10);
		GameObject[] germs = new GameObject[6];
		for (int i = 0; i < 6; i++)
			germs[i] = HostScene.Tappable(new GameObject("Tooth").transform, "bacteria_02_0" + (i + 1), new Vector3(i - 2.5f, 0, 0));
		TeethMove brush = new GameObject("toothbrush1_02_01").AddComponent<TeethMove>();
		Engine.Frame(1f / 30);
		Vector3 rest = brush.transform.localPosition;
		Assert.True(brush.teethClick.activeSelf);

		Vector3[] over = new Vector3[5];
		for (int i = 1; i < 6; i++)
			over[i - 1] = germs[i].transform.position;
		// A press on germ 0 followed by a pass over germs 1..5 must count and hide all six. The
		// brush returns to its rest position, teethClick hides, and teethClick is back within 0.4
		// s.
		Drag(render, germs[0].transform.position, over);
		Assert.Equal(6, TeethMove.count);
		Assert.All(germs, g => Assert.False(g.activeSelf));
		Assert.Equal(rest, brush.transform.localPosition);
		Assert.False(brush.teethClick.activeSelf);
		Engine.Run(0.4f);
		Assert.True(brush.teethClick.activeSelf);
	}

	[Fact]
	public void ToothPasteFollowsTheFingerAtItsDepthUntilReleased()
	{
		HostScene.Build();
		// The Tooth parent is at the origin, so the paste's world z is 8. Every drag point keeps z
		// 8, so the end position can be checked to 1e-3.
		GameObject paste = HostScene.Tappable(new GameObject("Tooth").transform, "toothpaste", new Vector3(1, 1, 8));
		paste.AddComponent<ToothPaste>();
		Engine.Frame(1f / 30);
		Drag(Camera.main, paste.transform.position, new Vector3(-2, 0, 8), new Vector3(-3, 2, 8));
		Assert.True(Vector3.Distance(new Vector3(-3, 2, 8), paste.transform.position) < 1e-3f);
		// After release, a pointer move plus 0.2 s must leave the paste where it was dropped.
		Engine.Move(Vector3.zero);
		Engine.Run(0.2f);
		Assert.True(Vector3.Distance(new Vector3(-3, 2, 8), paste.transform.position) < 1e-3f);
	}

	static ControllerCup Cup(Transform parent)
	{
		// The cup sits 2 below its parent. canDrag is set true here, not left to the script.
		GameObject cup = HostScene.Tappable(parent, "cup", new Vector3(0, -2, 0));
		cup.AddComponent<Rigidbody>();
		ControllerCup script = cup.AddComponent<ControllerCup>();
		script.canDrag = true;
		return script;
	}

	[Fact]
	public void ControllerCupDroppedOnThePlateStaysOnIt()
	{
		HostScene.Build();
		GameObject card = new GameObject("NotPiddle");
		// The card is at z 10, so world points such as (1, 0, 10) lie at the card's depth.
		card.transform.position = new Vector3(0, 0, 10);
		GameObject plate = Box(card.transform, "teshupanzi", new Vector3(3, 2, 0), true);
		ControllerCup cup = Cup(card.transform);
		Engine.Frame(1f / 30);
		Drag(Camera.main, cup.transform.position, new Vector3(1, 0, 10), plate.transform.position);
		Assert.Same(plate.transform, cup.transform.parent);
		Vector3 p = cup.transform.localPosition;
		// On the plate, the cup's local x must be within ±0.074, y within ±0.088, and z exactly
		// 0.013.
		Assert.True(Mathf.Abs(p.x) <= 0.074f && Mathf.Abs(p.y) <= 0.088f && p.z == 0.013f, p.ToString());
		Assert.True(cup.isFinish);
		// Once isFinish is set, a second drag must leave the cup where it is.
		Drag(Camera.main, cup.transform.position, new Vector3(-3, -2, 10));
		Assert.Equal(p, cup.transform.localPosition);
	}

	[Fact]
	public void ControllerCupFinishesWhenItHasCoveredFourDogshits()
	{
		HostScene.Build();
		// dogShitIndex is static. The test zeroes it first and expects 0 again after the fourth
		// dogshit.
		ControllerCup.dogShitIndex = 0;
		GameObject card = new GameObject("Pat");
		card.transform.position = new Vector3(0, 0, 10);
		GameObject[] dogs = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			dogs[i] = Box(card.transform, "dogshit" + i, new Vector3(2 * i - 3, 2, 0), true);
			HostScene.Child(dogs[i].transform, "Arrows");
			HostScene.Child(dogs[i].transform, "gas");
			HostScene.Child(dogs[i].transform, "stone").SetActive(false);
			// The name is set after the children are added, so all four end up called dogshit.
			dogs[i].name = "dogshit";
		}
		ControllerCup cup = Cup(card.transform);
		Engine.Frame(1f / 30);
		for (int i = 0; i < 4; i++)
		{
			Assert.False(cup.isFinish);
			// Each drop must show stone, hide Arrows and disable that dogshit's collider.
			Drag(Camera.main, cup.transform.position, dogs[i].transform.position);
			Assert.True(dogs[i].transform.Find("stone").gameObject.activeSelf);
			Assert.False(dogs[i].transform.Find("Arrows").gameObject.activeSelf);
			Assert.False(dogs[i].GetComponent<BoxCollider>().enabled);
		}
		// After the fourth, isFinish is set, canDrag is off and the index is back at 0.
		Assert.True(cup.isFinish);
		Assert.False(cup.canDrag);
		Assert.Equal(0, ControllerCup.dogShitIndex);
	}
}
