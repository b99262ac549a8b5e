// Jobs of the game's bridges to outside libraries, on their stand-ins.
using System.Linq;
using Xunit;

namespace Game.Tests
{
	public class LibraryJobTests : EngineTest
	{
		[Fact]
		public void AnalyticsEventCarriesItsParameter()
		{
			TalkingDataGA.Records.Clear();
			FlurryManager.LogEventWithPara("WaveStart", "Wave_3", "Gunner");
			string record = Assert.Single(TalkingDataGA.Records);
			Assert.Contains("WaveStart", record);
			Assert.Contains("Gunner", record);
			Assert.Contains("Wave_3", record);
		}
	}
}
