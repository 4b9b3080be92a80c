/*
 * Runs the example program's Main and expects exit code 0.
 */
using Xunit;

public class StartTests
{
	[Fact]
	public void TheExampleRunsItsCardToTheEnd()
	{
		Assert.Equal(0, Program.Main());
	}
}
