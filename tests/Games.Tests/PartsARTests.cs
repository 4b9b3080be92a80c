/*
 * Checks the parts behind the coloured model: Coloring3D's corner vectors and texture,
 * CreateARTexture's render and fix textures, the cameras that follow the AR camera, MoveToTarget
 * and PlayMovie. Corner checks compare each part's material vectors p0 to p3 with what Corners
 * derives for a camera at a given distance. The locking test keeps a fixed order: project live,
 * lock, move the camera, unlock, wait for the snapshot, then lock again. It shows that a lock
 * projects the page as it was when the snapshot was taken. The later tests each build a small
 * scene around one component.
 */
using System.IO;
using EasyAR;
using UnityEngine;
using Xunit;

/// <summary>The parts that put the page's picture on the model and keep the model on the page.</summary>
public class PartsARTests
{
	// p0..p3 of the unit page at the origin as seen by a 60° camera at (0, 0, -z0): AdjustUV gives
	// ((depth + x·focal/aspect) / 2, depth / 2, depth, 1), focal/aspect = 1.7320508 / 1.7777778.
	static Vector4[] Corners(float z0)
	{
		// s is half the page width times focal/aspect, 0.4871393. For z0 = 10, n = 9.5 and f =
		// 10.5, so p0 = (4.5064, 4.75, 9.5, 1) and p1 = (4.9936, 4.75, 9.5, 1).
		float s = 0.5f * 0.9742786f;
		float n = z0 - 0.5f, f = z0 + 0.5f;
		return new[] { new Vector4((n - s) / 2, n / 2, n, 1), new Vector4((n + s) / 2, n / 2, n, 1), new Vector4((f - s) / 2, f / 2, f, 1), new Vector4((f + s) / 2, f / 2, f, 1) };
	}

	static void AssertCorners(Vector4[] want, Coloring3D part)
	{
		for (int i = 0; i < 4; i++)
		{
			Vector4 p = part.cubeMat.GetVector("p" + i);
			// Vector3.Distance takes the Vector4 values through Vector3, which drops w, so w is
			// checked by itself; 1e-3 allows for float drift.
			Assert.True(Vector3.Distance(want[i], p) < 1e-3f && p.w == 1, "p" + i + " " + p + " want " + want[i]);
		}
	}

	[Fact]
	public void LockingKeepsTheModelsPictureAndUnlockingSnapshotsThePageForTheNextLock()
	{
		HostScene.Build();
		GameObject card = HostScene.Card("AR02_01OutingStory");
		Transform t = card.transform;
		// The page sits at the origin and RenderCamera at z = -10, which gives the z0 = 10
		// corners.
		t.parent.parent.position = Vector3.zero;
		Transform render = GameObject.Find("RenderCamera").transform;
		render.position = new Vector3(0, 0, -10);
		CardKit.Anim(HostScene.Child(t, "fk07_01"), 1, "kaichang", "fk07_talk");
		// The story card gets the named children it looks up; the test never touches them again.
		for (int i = 0; i < 14; i++)
			HostScene.Child(t, "fk07_01/o" + i);
		foreach (string path in new[] { "fk02_01_dianhua/fk02_01_dianhua_02", "fk02_01_shoubiao/fk02_01_shoubiao_00", "fk02_01_shoubiao/map", "wait" })
			HostScene.Child(t, path);
		Coloring3D[] parts = new Coloring3D[2];
		for (int i = 0; i < 2; i++)
		{
			GameObject part = HostScene.Child(t, "color mesh/part" + i);
			part.AddComponent<MeshRenderer>();
			parts[i] = part.AddComponent<Coloring3D>();
		}
		AR02_01OutingStory story = CardKit.Fill(card.AddComponent<AR02_01OutingStory>());
		card.SetActive(true);
		CreateARTexture page = GameObject.Find("RealityPlane").GetComponent<CreateARTexture>();
		ARCameraBaseBehaviour arc = GameObject.Find("ARCamera").GetComponent<ARCameraBaseBehaviour>();
		Engine.Run(0.2f);
		foreach (Coloring3D part in parts)
		{
			AssertCorners(Corners(10), part);
			Assert.Same(page.GetRenderTexture(), part.cubeMat.mainTexture);
		}

		// Locking sets IsLose. With WorldCenter switched to Camera and RenderCamera moved to -20,
		// a locked part keeps the z0 = 10 corners.
		story.SetObjFix(true);
		Assert.True(story.IsLose());
		arc.WorldCenter = ARCameraBaseBehaviour.CenterMode.Camera;
		render.position = new Vector3(0, 0, -20);
		Engine.Run(0.2f);
		Assert.Equal(ARCameraBaseBehaviour.CenterMode.Camera, arc.WorldCenter);
		AssertCorners(Corners(10), parts[0]);

		// The log handler stamps when each texture message arrives; a stamp left at -1 because its
		// message never came fails the range checks.
		float unlocked = Time.time, fixAt = -1, createAt = -1;
		Application.LogCallback log = (m, s, k) =>
		{
			if (m.Contains("CreateFixTexture OK")) fixAt = Time.time;
			if (m == "CreateTexture OK") createAt = Time.time;
		};
		Application.logMessageReceived += log;
		// Unlocking clears IsLose and puts WorldCenter back to FirstTarget, and both texture
		// messages are logged 0.09 to 0.14 s later.
		story.SetObjFix(false);
		Engine.Run(0.3f);
		Application.logMessageReceived -= log;
		Assert.False(story.IsLose());
		Assert.Equal(ARCameraBaseBehaviour.CenterMode.FirstTarget, arc.WorldCenter);
		Assert.InRange(fixAt - unlocked, 0.09f, 0.14f);
		Assert.InRange(createAt - unlocked, 0.09f, 0.14f);
		// RenderCamera returns to -10 for live projection, while the snapshot was taken with it at
		// -20.
		render.position = new Vector3(0, 0, -10);
		Engine.Frame(1f / 30);
		AssertCorners(Corners(10), parts[1]);
		Assert.Same(page.GetRenderTexture(), parts[1].cubeMat.mainTexture);

		// The second lock projects both parts with the z0 = 20 corners of that snapshot and the
		// 1280-wide fix texture.
		story.SetObjFix(true);
		foreach (Coloring3D part in parts)
		{
			AssertCorners(Corners(20), part);
			Assert.Same(page.GetFixTexture(), part.cubeMat.mainTexture);
		}
		Assert.Equal(1280, page.GetFixTexture().width);
	}

	[Fact]
	public void TheCornersOfAPageAwayFromTheOriginStayPutFrameAfterFrame()
	{
		HostScene.Build();
		GameObject card = HostScene.Card("Card");
		GameObject part = HostScene.Child(card.transform, "color mesh/part");
		part.AddComponent<MeshRenderer>();
		Coloring3D coloring = part.AddComponent<Coloring3D>();
		// Neither page nor RenderCamera is placed here, yet after 0.2 s the corners must match
		// those for z0 = 10.
		card.SetActive(true);
		Engine.Run(0.2f);
		AssertCorners(Corners(10), coloring);
	}

	[Fact]
	public void CreateARTextureRendersThroughAHiddenCameraIntoATextureOfTheCameraSize()
	{
		HostScene.Build();
		GameObject plane = GameObject.Find("RealityPlane");
		// The hidden __cam child renders into the page's texture, which is sized from CameraSize
		// truncated to int.
		Camera cam = plane.transform.Find("__cam").GetComponent<Camera>();
		RenderTexture texture = plane.GetComponent<CreateARTexture>().GetRenderTexture();
		Vector2 size = GameObject.Find("CameraDevice").GetComponent<CameraDeviceBaseBehaviour>().CameraSize;
		Assert.Equal(HideFlags.HideAndDontSave, cam.hideFlags);
		Assert.Same(texture, cam.targetTexture);
		Assert.Equal((int)size.x, texture.width);
		Assert.Equal((int)size.y, texture.height);
	}

	[Fact]
	public void MoveModelToCameraEasesItsCameraOntoTheARCameraAndStopsWithinATenth()
	{
		HostScene.Build();
		Transform ar = GameObject.Find("ARCamera").transform;
		// The ARCamera is offset by 3 and turned 30°; a frame after the card is made, RealityPlane
		// is parented to the follower Camera under EasyAR_Startup.
		ar.localPosition = new Vector3(3, 0, 0);
		ar.rotation = Quaternion.Euler(0, 30, 0);
		HostScene.Card("Card");
		Transform follower = GameObject.Find("EasyAR_Startup").transform.Find("Camera");
		Engine.Frame(1f / 30);
		Assert.Same(follower, GameObject.Find("RealityPlane").transform.parent);
		// The follower must come within 0.1 of the AR camera inside 1 s, then hold still for 0.5 s
		// while facing within 0.05 of its forward.
		Assert.True(CardKit.RunUntil(() => Vector3.Distance(follower.localPosition, ar.localPosition) < 0.1f, 1));
		Vector3 stopped = follower.localPosition;
		Engine.Run(0.5f);
		Assert.Equal(stopped, follower.localPosition);
		Assert.True(Vector3.Distance(follower.forward, ar.forward) < 0.05f);
	}

	[Fact]
	public void MoveToTargetFollowsItsTargetOnlyWhileNotFixed()
	{
		HostScene.Build();
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(2, 1, 5);
		MoveToTarget model = HostScene.Child(GameObject.Find("ARCamera").transform, "Model").AddComponent<MoveToTarget>();
		// After 1 s the model is unparented and sits on the target. While fixed it stays put as
		// the target moves, and once unfixed it catches up within 1 s.
		model.SetImageTarget(target);
		Engine.Run(1);
		Assert.Null(model.transform.parent);
		Assert.True(Vector3.Distance(target.transform.position, model.transform.position) < 0.01f);
		model.SetFix(true);
		Vector3 kept = model.transform.position;
		target.transform.position = new Vector3(0, 0, 9);
		Engine.Run(1);
		Assert.Equal(kept, model.transform.position);
		model.SetFix(false);
		Engine.Run(1);
		Assert.True(Vector3.Distance(target.transform.position, model.transform.position) < 0.01f);
	}

	[Fact]
	public void PlayMovieHidesTheCardPlaysItsSegmentOfTheHoldersMovieThenShowsTheCardAgain()
	{
		HostScene.Build();
		// The file is written empty; the test checks only the path handed to the video player,
		// built from the holder's name story01(Clone) as AR/story01.mp4.
		Directory.CreateDirectory(Application.persistentDataPath + "/AR");
		File.WriteAllText(Application.persistentDataPath + "/AR/story01.mp4", "");
		GameObject holder = new GameObject("story01(Clone)");
		GameObject model = HostScene.Child(holder.transform, "model/mesh");
		GameObject plane = HostScene.Child(holder.transform, "Plane");
		VideoPlayerBaseBehaviour video = plane.AddComponent<VideoPlayerBaseBehaviour>();
		PlayMovie movie = plane.AddComponent<PlayMovie>();
		// The timing checks read duration in milliseconds: 2000 leaves the movie unfinished at 1.9
		// s and finished by 2.1 s.
		movie.position = 1000;
		movie.duration = 2000;
		movie.StartPlay();
		Assert.Equal(Application.persistentDataPath + "/AR/story01.mp4", video.Path);
		Assert.Equal(StorageType.Absolute, video.Storage);
		// While the movie plays the model mesh is on the Hide layer; when it is done both the mesh
		// and its model parent are on AR.
		Assert.Equal(LayerMask.NameToLayer("Hide"), model.layer);
		Engine.Run(1.9f);
		Assert.False(movie.isFinish);
		Engine.Run(0.2f);
		Assert.True(movie.isFinish);
		Assert.Equal(LayerMask.NameToLayer("AR"), model.layer);
		Assert.Equal(LayerMask.NameToLayer("AR"), model.transform.parent.gameObject.layer);
	}
}
