using System.IO;
using Host;
using Xunit;

namespace Game.Tests
{
    public class StartTests : EngineTest
    {
        [Fact]
        public void StartLoadsSceneZeroAndShowsIt()
        {
            Program.Start(null);
            var output = new StringWriter();
            var commands = new Commands(output);
            commands.Run("scene");
            commands.Run("wait 1");
            commands.Run("show");
            Assert.False(commands.Run("quit"));
            Assert.Contains("scene: StartGameScene", output.ToString());
            Assert.Contains("UICanvas (960,540)", output.ToString());
        }
    }
}
