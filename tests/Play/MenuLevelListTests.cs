using UnityEngine.UI;
using Xunit;

namespace LorroRa.Tests.Play
{
    /// <summary>The menu's level list: each level's name and thumbnail, then its saved best time.</summary>
    public class MenuLevelListTests : PlayTest
    {
        [Fact]
        public void TheListShowsEachLevelThenTheBestTimeOfAFinishedRun()
        {
            string before = Run("screen");
            Assert.Contains("Level2Name: Level 2", before);
            Assert.Contains("Level1Best: -:--.---", before);
            Assert.Contains("Level1Collectibles: -", before);
            Assert.Equal("Thumbnail2", Object("Level2Thumbnail").GetComponent<RawImage>().texture.name);

            // The click starts the headset transition: the button waits, then the level loads.
            Run("click Level1Button");
            Assert.False(Object("Level1Button").GetComponent<Button>().interactable);
            Assert.Contains("scene Level1", Run("frames 60", "screen"));

            Run("press Move 0,1", "frames 60", "call LevelTools.LevelLogicTool.DebugFinishLevel", "frames 2",
                "click MenuButton", "frames 2");
            string after = Run("screen");
            Assert.Contains("Level1Best: 0:00.6", after);
            Assert.Contains("Level1Collectibles: 1/2", after);
            Assert.Contains("Level2Best: -:--.---", after);

            // The transition lives under the persistent APS: a second visit waits the same way.
            Run("click Level2Button");
            Assert.False(Object("Level2Button").GetComponent<Button>().interactable);
            Assert.Contains("scene Menu", Run("frames 1", "screen"));
            Assert.Contains("scene Level2", Run("frames 60", "screen"));
        }
    }
}
