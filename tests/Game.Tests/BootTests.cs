using System.Linq;
using Xunit;

namespace Game.Tests
{
    public class BootTests : EngineTest
    {
        [Fact]
        public void StartBootsToTheMainMenuWithADefaultProfileAndAsksForANewUser()
        {
            Boot();
            Assert.Contains("scene: MainMenu", Run("scene"));
            Assert.Contains("ButtonPlay", Run("show main_menu"));
            Assert.Equal("default", Game.Player.Name);
            Assert.True(UnityEngine.PlayerPrefs.HasKey(Consts.APP_NAME));
            Assert.Contains("NewUserButtonOkForce", Run("show new_user_window"));
        }
    }
}
