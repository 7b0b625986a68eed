/*
 * Checks GetResult<JObject> for three ApiResult states. On success it parses Result, or falls back
 * to Raw when Result is only whitespace. It gives null when Success is false.
 */
using Newtonsoft.Json.Linq;
using PM.Service;
using Xunit;

namespace PMService.Tests
{
    public class ApiResultExtTests
    {
        [Fact]
        public void SuccessDeserializesTheResult()
        {
            ApiResult result = new ApiResult { Success = true, Result = "{\"name\":\"from result\"}" };
            Assert.Equal("from result", (string)result.GetResult<JObject>()["name"]);
        }

        [Fact]
        public void SuccessWithEmptyResultParsesTheRawBodyAsJObject()
        {
            ApiResult result = new ApiResult { Success = true, Result = " ", Raw = "{\"name\":\"from raw\"}" };
            Assert.Equal("from raw", (string)result.GetResult<JObject>()["name"]);
        }

        [Fact]
        public void NoSuccessGivesNull()
        {
            // Both fields hold valid JSON, so the null can come only from Success being false.
            ApiResult result = new ApiResult { Success = false, Result = "{\"name\":\"x\"}", Raw = "{\"name\":\"x\"}" };
            Assert.Null(result.GetResult<JObject>());
        }
    }
}
