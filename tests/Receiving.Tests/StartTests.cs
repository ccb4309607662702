using Xunit;

namespace Receiving.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheMenuWithTheConnectionState()
        {
            Phone.Start();
            Assert.StartsWith("== Menu ==", Phone.Screen);
            Assert.True(Phone.Shows("Connected"));
            Assert.Contains("[button] Receiving", Phone.Screen);
            Assert.Contains("[button] Settings", Phone.Screen);
        }
    }
}
