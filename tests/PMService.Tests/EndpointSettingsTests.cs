using Newtonsoft.Json.Linq;
using Configuration;
using Xunit;

namespace PMService.Tests
{
    public class EndpointSettingsTests
    {
        [Fact]
        public void IsEnabledReadsTheSettingAndKeepsAnExplicitDisable()
        {
            // The key comes from the same table lookup that EndpointSettings reads it with.
            EndpointSettings settings = new EndpointSettings(new JObject { [Resources.StringTable.GetString(331493796 ^ 331495386)] = "true" });
            Assert.True(settings.IsEnabled);

            settings.IsEnabled = false;
            Assert.False(settings.IsEnabled);
        }
    }
}
