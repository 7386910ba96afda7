/*
 * Checks that plain project JSON is not taken for Base64, and that both ZipHelper compress forms
 * give Base64 text which Decompress turns back into the same JSON, non-ASCII page title included.
 */
using quadaNix.Common;
using Xunit;

namespace quadaNix.Tests
{
    /// <summary>
    /// The project text forms.
    /// </summary>
    public class ProtocolCommonTests
    {
        [Fact]
        public void SavedProjectOpensAgainAndPlainJsonStaysPlain()
        {
            string json = "{\"ListDocs\":[{\"PageTitle\":\"页面 1\"}]}";
            Assert.False(Lib.IsBase64(json));
            foreach (string saved in new[] { ZipHelper.Compress(json), ZipHelper.CompressUtf8(json) })
            {
                Assert.True(Lib.IsBase64(saved));
                Assert.Equal(json, ZipHelper.Decompress(saved));
            }
        }
    }
}
