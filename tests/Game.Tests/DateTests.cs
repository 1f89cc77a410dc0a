using Xunit;

public class DateTests
{
	[Fact]
	public void MonthsWrapAcrossTheYearBothWays()
	{
		Date later = new Date(15, 11, 1942) + new Date(0, 3, 0);
		Assert.Equal("15/2/1943", later.ToString());
		Date earlier = new Date(15, 1, 1943) - new Date(0, 1, 0);
		Assert.Equal("15/12/1942", earlier.ToString());
		Assert.True(earlier < later);
	}

	[Fact]
	public void AdvancingDaysRollsIntoTheNextMonth()
	{
		Date date = new Date(27, 2, 1944);
		date.AdvanceDays(3);
		Assert.Equal("1/3/1944", date.ToString());
		// August, October and December have 31 days, November 30
		date = new Date(31, 8, 1944);
		Assert.Equal("31/8/1944", date.ToString());
		date.AdvanceDays(1);
		Assert.Equal("1/9/1944", date.ToString());
		date = new Date(30, 11, 1944);
		date.AdvanceDays(1);
		Assert.Equal("1/12/1944", date.ToString());
	}
}
