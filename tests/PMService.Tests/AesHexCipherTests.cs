/*
 * Checks that FromHex reads hex pairs in either case: "0aFF10" gives 0x0A, 0xFF, 0x10.
 */
using Cryptography.HexCipher;
using Xunit;

namespace PMService.Tests
{
    public class AesHexCipherTests
    {
        [Fact]
        public void FromHexGivesTheBytes()
        {
            Assert.Equal(new byte[] { 0x0a, 0xff, 0x10 }, AesHexCipher.FromHex("0aFF10"));
        }
    }
}
