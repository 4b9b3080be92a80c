/*
 * Runs AR02_07IFindYou, built by AR02StoryTestsA, through its recording window three ways: with
 * nothing heard, with a tap before the reply ends, and with play again after the end.
 */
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
		Assert.True(CardKit.RunUntil(() => Sent(ui, "ProgressBar(true)"), 30));
		float start = Time.time;
		Assert.True(CardKit.RunUntil(() => Sent(ui, "Skill2(true)"), 31));
		// The prompt must come 30 s after the bar, within 0.1 s, with clips9. The bar must close
		// at 60 s, and these four clips, in this order, must be the only ones heard.
		Assert.InRange(Time.time - start, 29.9f, 30.1f);
		Assert.Equal("clips9", CardKit.heard[CardKit.heard.Count - 1]);
		Assert.False(card.Ring.activeSelf);
		Assert.True(CardKit.RunUntil(() => Sent(ui, "ProgressBar(false)"), 31));
		Assert.InRange(Time.time - start, 59.9f, 60.1f);
		Assert.Equal(new[] { "clips0", "clips9", "clips7", "clips1" }, CardKit.heard);
		Assert.True(CardKit.RunUntil(() => card.Ring.activeSelf, 3));
		Assert.Empty(CardKit.errors);
	}

	[Fact]
	public void ATapOnTheCharacterBeforeTheReplyHasEndedDoesNothing()
	{
		AR02_07IFindYou card = AR02StoryTestsA.FindYou(out AppUI ui, out GameObject wolf);
		Assert.True(CardKit.RunUntil(() => Sent(ui, "ProgressBar(true)"), 30));
		card.Skill();
		HostScene.Tap(wolf);
		// Ring is still off when the tap lands before the reply ends. 3 s after Ring shows, only
		// clips0 and clips1 have played, so the early tap started nothing.
		Assert.False(card.Ring.activeSelf);
		Assert.True(CardKit.RunUntil(() => card.Ring.activeSelf, 3));
		CardKit.RunUntil(() => false, 3);
		Assert.Equal(new[] { "clips0", "clips1" }, CardKit.heard);
		Assert.True(card.Ring.activeSelf);
		Assert.DoesNotContain("Skill2(true)", ui.messages);
	}

	[Fact]
	public void ResetAllAfterTheEndAsksTheQuestionAgain()
	{
		AR02_07IFindYou card = AR02StoryTestsA.FindYou(out AppUI ui, out GameObject wolf);
		AR02StoryTestsA.Answer(ui, card, card.Ring);
		AR02StoryTestsA.LastTap(ui, wolf, 20);
		CardKit.heard.Clear();
		card.ResetAll();
		// ResetAll reports ReGame(false) as its last message, restarts with clips0 and must bring
		// ProgressBar(true) a second time within 13 s.
		Assert.Equal("ReGame(false)", ui.messages[ui.messages.Count - 1]);
		Assert.True(CardKit.RunUntil(() => CardKit.heard.Contains("clips0"), 6));
		Assert.False(card.transform.Find("fk02_07").gameObject.activeSelf);
		Assert.True(card.toys[0].activeSelf);
		Assert.True(CardKit.RunUntil(() => ui.messages.FindAll(m => m == "ProgressBar(true)").Count == 2, 13));
	}
}
