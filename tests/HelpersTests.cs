using System.Collections.Generic;
using Xunit;

public class HelpersTests
{
	[Fact]
	public void RandomizerDrawsEveryValueOnceBeforeRefilling()
	{
		Randomizer rnd = new Randomizer(2, 7);
		HashSet<int> seen = new HashSet<int>();
		for (int i = 0; i < 5; i++) Assert.True(seen.Add(rnd.GetRandom()));
		Assert.Equal(new HashSet<int> { 2, 3, 4, 5, 6 }, seen);
	}
}
