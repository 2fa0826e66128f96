/*
 * Boots a fresh world and follows the screens it passes. At 0.2 s the splash shows and the loading
 * screen does not. A loading screen must then be seen on at least one frame, polled one frame at a
 * time for up to 300 frames, before the main menu. Once the menu shows, the splash is no longer
 * found by path, and Start stays unavailable until the free-load screen is closed.
 */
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
			// The platform build's free-load screen holds Start back until it is closed.
			Until(delegate { return IsShown("UIFreeLoadVerification_Lantevia"); });
			Assert.Null(Commands.FindPath("UI Root/UIMainMenu/StartGroup/Start"));
			Assert.True(commands.Click("UI Root/UIFreeLoadVerification_Lantevia/Close"));
			Assert.True(Commands.FindPath("UI Root/UIMainMenu/StartGroup/Start").GetComponent<UIButton>().isEnabled);
		}
	}
}
