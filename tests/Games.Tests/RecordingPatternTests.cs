using UnityEngine;
using Xunit;

/// <summary>
/// The recording pattern that the AR02 cards share (intro, question, a 60 s window, the reply, the
/// tap on the character, the story, the end), run once on AR02_07IFindYou.
/// </summary>
public class RecordingPatternTests
{
	static bool Sent(AppUI ui, string message) { return ui.messages.Contains(message); }

	[Fact]
	public void WithNothingHeardTheWindowPromptsAt30sAndClosesItselfAt60s()
	{
		AR02_07IFindYou card = AR02StoryTestsA.FindYou(out AppUI ui, out _);
		Assert.True(AR02StoryTestsA.Until(() => Sent(ui, "ProgressBar(true)"), 30));
		float start = Time.time;
		Assert.True(AR02StoryTestsA.Until(() => Sent(ui, "Skill2(true)"), 31));
		Assert.InRange(Time.time - start, 29.9f, 30.1f);
		Assert.Equal("clips9", AR02StoryTestsA.heard[AR02StoryTestsA.heard.Count - 1]);
		Assert.False(card.Ring.activeSelf);
		Assert.True(AR02StoryTestsA.Until(() => Sent(ui, "ProgressBar(false)"), 31));
		Assert.InRange(Time.time - start, 59.9f, 60.1f);
		Assert.Equal(new[] { "clips0", "clips9", "clips7", "clips1" }, AR02StoryTestsA.heard);
		Assert.True(AR02StoryTestsA.Until(() => card.Ring.activeSelf, 3));
		Assert.Empty(AR02StoryTestsA.errors);
	}

	[Fact]
	public void ATapOnTheCharacterBeforeTheReplyHasEndedDoesNothing()
	{
		AR02_07IFindYou card = AR02StoryTestsA.FindYou(out AppUI ui, out GameObject wolf);
		Assert.True(AR02StoryTestsA.Until(() => Sent(ui, "ProgressBar(true)"), 30));
		card.Skill();
		HostScene.Tap(wolf);
		Assert.False(card.Ring.activeSelf);
		Assert.True(AR02StoryTestsA.Until(() => card.Ring.activeSelf, 3));
		AR02StoryTestsA.Until(() => false, 3);
		Assert.Equal(new[] { "clips0", "clips1" }, AR02StoryTestsA.heard);
		Assert.True(card.Ring.activeSelf);
		Assert.DoesNotContain("Skill2(true)", ui.messages);
	}

	[Fact]
	public void ResetAllAfterTheEndAsksTheQuestionAgain()
	{
		AR02_07IFindYou card = AR02StoryTestsA.FindYou(out AppUI ui, out GameObject wolf);
		AR02StoryTestsA.Answer(ui, card, card.Ring);
		AR02StoryTestsA.LastTap(ui, wolf, 20);
		AR02StoryTestsA.heard.Clear();
		card.ResetAll();
		Assert.Equal("ReGame(false)", ui.messages[ui.messages.Count - 1]);
		Assert.True(AR02StoryTestsA.Until(() => AR02StoryTestsA.heard.Contains("clips0"), 6));
		Assert.False(card.transform.Find("fk02_07").gameObject.activeSelf);
		Assert.True(card.toys[0].activeSelf);
		Assert.True(AR02StoryTestsA.Until(() => ui.messages.FindAll(m => m == "ProgressBar(true)").Count == 2, 13));
	}
}
