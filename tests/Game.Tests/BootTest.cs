using LORVINEX;
using LORVINEX.Host;
using Xunit;

namespace Game.Tests
{
	public class BootTest : GameTest
	{
		[Fact]
		public void BootShowsSplashThenLoadingThenMainMenu()
		{
			Seconds(0.2f);
			Assert.Equal("splash", StateName());
			Assert.True(IsShown("UISplash"));
			Assert.False(IsShown("UILoading"));

			bool sawLoading = false;
			for (int i = 0; i < 300 && !IsShown("UIMainMenu"); i++)
			{
				Commands.Frames(1);
				sawLoading |= IsShown("UILoading");
			}
			Seconds(1);

			Assert.True(sawLoading);
			Assert.True(IsShown("UIMainMenu"));
			Assert.False(IsShown("UILoading"));
			Assert.Null(Commands.FindPath("UI Root/UISplash"));
			Assert.True(Commands.FindPath("UI Root/UIMainMenu/StartGroup/Start").GetComponent<UIButton>().isEnabled);
		}
	}
}
