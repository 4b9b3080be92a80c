/*
 * Checks two things on cards built by RecordingCardTestsA's helpers: an answer heard during the
 * recording, and how long the tap hint waits after Skill. Time moves only through Engine.Run.
 */
using UnityEngine;
using Xunit;

/// <summary>What the recording cards share: the app's heard answer, and the tap hint's wait.</summary>
public class RecordingGroupTests
{
	[Fact]
	public void AnAnswerHeardDuringTheRecordingPlaysTheAnswerClipAndStopsTheReminder()
	{
		TianxinAR c = RecordingCardTestsA.Tianxin();
		Assert.True(CardKit.RunUntil(() => RecordingCardTestsA.Told("ProgressBar(true)"), 20));
		Engine.Run(2);
		// The answer clip playVoice[2] must start at once and still be the last clip 31 s later,
		// with no Skill2(true) reminder in between.
		c.gameObject.SendMessage("ReceiveVoice", null);
		Assert.Equal(c.playVoice[2], RecordingCardTestsA.Voice());
		Engine.Run(31);
		Assert.False(RecordingCardTestsA.Told("Skill2(true)"));
		Assert.Equal(c.playVoice[2], RecordingCardTestsA.Voice());
	}

	[Fact]
	public void TheTapHintComesFiveSecondsAfterTheRecordingEnds()
	{
		RedBalloonAR c = RecordingCardTestsA.RedBalloon();
		GameObject hero = HostScene.Tappable(c.miaoxiaomei.transform, "miaoxiaomei_01", Vector3.zero);
		Assert.True(CardKit.RunUntil(() => RecordingCardTestsA.Told("ProgressBar(true)"), 20));
		c.Skill();
		// 4.8 s after Skill the hint is still off and a tap on the hero does nothing. By 5.0 s the
		// hint shows, and xingxing is still off 1.5 s later, so the early tap was not kept.
		Engine.Run(4.8f);
		Assert.False(c.Click.activeSelf);
		HostScene.Tap(hero);
		Engine.Run(0.2f);
		Assert.True(c.Click.activeSelf);
		Engine.Run(1.5f);
		Assert.False(c.xingxing.activeSelf);
	}
}
