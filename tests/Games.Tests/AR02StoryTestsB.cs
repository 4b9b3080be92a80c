using UnityEngine;
using Xunit;

/// <summary>
/// The AR02_09..16 story cards run as the app runs them: intro and question until the recording
/// opens, the skip button, the reply, a tap on the character, the story to its end.
/// </summary>
public class AR02StoryTestsB
{
	static AudioSource Voice
	{
		get { return GameObject.Find("ARVoice").GetComponents<AudioSource>()[0]; }
	}

	/// <summary>
	/// Wakes the built card and runs the recording pattern: skip once the recording bar shows,
	/// the reply, the ring, the tap; the story must then take about storySeconds to ReGame(true)
	/// and end on the clip clips[end].
	/// </summary>
	static void Play(AppUI ui, ARLogicBase story, GameObject ring, AudioClip[] clips, GameObject character, float storySeconds, int end)
	{
		story.gameObject.SetActive(true);
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ProgressBar(true)"), 40));
		story.Skill();
		Assert.Contains("ProgressBar(false)", ui.messages);
		Assert.Same(clips[1], Voice.clip);
		Assert.True(CardKit.RunUntil(() => ring.activeSelf, clips[1].length + 1));
		Assert.DoesNotContain("ReGame(true)", ui.messages);
		HostScene.Tap(character);
		Assert.False(ring.activeSelf);
		float tapped = Time.time;
		Assert.True(CardKit.RunUntil(() => ui.messages.Contains("ReGame(true)"), storySeconds + 2));
		Assert.InRange(Time.time - tapped, storySeconds - 1, storySeconds + 1);
		Assert.Same(clips[end], Voice.clip);
		Assert.True(Voice.isPlaying);
	}

	[Fact]
	public void TheBabyIsLostEndsWithTheKiteUp()
	{
		AppUI ui = HostScene.Build();
		GameObject card = HostScene.Card("AR02_09TheBabyIsLost");
		Transform t = card.transform;
		HostScene.Child(t, "fk13_tumeimei/Hedra01").transform.parent.gameObject.AddComponent<Animation>();
		HostScene.Child(t, "fk02_09_tianxinmao");
		GameObject kite = HostScene.Child(t, "fk02_09_tumeimei/fk02_09_fengzheng");
		HostScene.Child(t, "fk02_09_tumeimei/fk02_09_weijin01");
		HostScene.Child(t, "fk02_09_tumeimei/fk02_09_weijin02");
		HostScene.Child(t, "pic");
		GameObject bunny = HostScene.Tappable(t, "tumeimei_01", Vector3.zero);
		AR02_09TheBabyIsLost story = CardKit.Fill(card.AddComponent<AR02_09TheBabyIsLost>(), 10);
		Play(ui, story, story.Ring, story.clips, bunny, 17, 7);
		Assert.True(kite.activeInHierarchy);
		Assert.False(t.Find("fk13_tumeimei").gameObject.activeSelf);
	}
}
