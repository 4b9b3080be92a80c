/*
 * Builds the host scene, gives the card the children and fields that its story component reads,
 * then switches the card on and steps the engine 1/30 s at a time. Each frame it prints any clip
 * newly started on an ARVoice audio source, presses skip once the UI has been told
 * ProgressBar(true), and taps the object of every visible ring.
 */
using System;
using UnityEngine;

/// <summary>
/// The start: plays the host's part (the engine's frames and the app around the cards) and runs
/// the AR02_01OutingStory card as a child and the app's skip button would, printing the story.
/// Exits 0 once the card has sent ReGame(true), else 1.
/// </summary>
public static class Program
{
	public static int Main()
	{
		// Build resets the engine, so it has to run before any card object is made; it also makes
		// the Main Camera that Tap projects through.
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_01OutingStory");
		Transform t = card.transform;
		Animation anim = HostScene.Child(t, "fk07_01").AddComponent<Animation>();
		foreach (string clip in new[] { "kaichang", "fk07_talk", "fk07_dihuatong", "fk07_xunhuan" })
			anim.AddClip(new AnimationClip(), clip);
		for (int i = 0; i < 14; i++)
			HostScene.Child(anim.transform, "part" + i);
		HostScene.Child(t, "fk02_01_dianhua/fk02_01_dianhua_02");
		GameObject phone = HostScene.Tappable(t, "fk02_01_dianhua/fk02_01_dianhua_00", new Vector3(-2, 0, 0));
		GameObject watch = HostScene.Tappable(t, "fk02_01_shoubiao/fk02_01_shoubiao_00", new Vector3(2, 0, 0));
		HostScene.Child(t, "fk02_01_shoubiao/map");
		HostScene.Child(t, "wait").AddComponent<MeshRenderer>();
		GameObject sheep = HostScene.Tappable(t, "juanjuanyang_01", new Vector3(0, 0, 0));

		// The card is still inactive here, so every field below is in place before the SetActive
		// call switches it on.
		AR02_01OutingStory story = card.AddComponent<AR02_01OutingStory>();
		story.Rings = new[] { HostScene.Child(t, "Ring0"), HostScene.Child(t, "Ring1"), HostScene.Child(t, "Ring2") };
		story.clips = new AudioClip[12];
		for (int i = 0; i < story.clips.Length; i++)
			story.clips[i] = HostScene.Clip("AR02_01_clip" + i, 3);
		story.mat = new[] { new Material(), new Material() };
		story.huatong = HostScene.Child(t, "huatong").transform;
		card.SetActive(true);

		AudioSource[] channels = GameObject.Find("ARVoice").GetComponents<AudioSource>();
		AudioClip[] heard = new AudioClip[channels.Length];
		bool skipped = false;
		// Game time caps the run: 300 s at 1/30 s per frame is at most 9000 loop frames.
		while (Time.time < 300 && !ui.messages.Contains("ReGame(true)"))
		{
			Engine.Frame(1f / 30);
			for (int i = 0; i < channels.Length; i++)
			{
				// Keeping the playing clip per channel prints each start once; the same clip
				// prints again only after a frame in which that channel was silent or playing
				// another.
				AudioClip now = channels[i].isPlaying ? channels[i].clip : null;
				if (now != null && now != heard[i])
					Console.WriteLine(Time.time.ToString("F1") + " s, channel " + i + ": " + now.name);
				heard[i] = now;
			}
			// The flag makes Skill run only once, even though ProgressBar(true) stays in the
			// message list.
			if (!skipped && ui.messages.Contains("ProgressBar(true)"))
			{
				Console.WriteLine("The child presses skip.");
				story.Skill();
				skipped = true;
			}
			for (int i = 0; i < 3; i++)
				if (story.Rings[i].activeSelf)
				{
					GameObject target = i == 0 ? sheep : i == 1 ? phone : watch;
					Console.WriteLine("The child taps " + target.name + ".");
					HostScene.Tap(target);
				}
		}
		bool ended = ui.messages.Contains("ReGame(true)");
		Console.WriteLine(ended ? "The story has ended." : "The story did not end.");
		return ended ? 0 : 1;
	}
}
