using System;
using System.Linq;
using quadaNix.Common;
using quadaNix.Theme.Resources;
using Xunit;

namespace quadaNix.Tests
{
    /// <summary>
    /// The project text forms and the files shipped beside the programs.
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

        [Fact]
        public void PackageInfoGivesTheIconAndLanguage()
        {
            quadaNix.Config.ConfigHelper.ReadPackageInfoData();
            var info = quadaNix.Config.ConfigHelper.PackageInfoData;
            Assert.Equal(Enum_Language.Chinese, info.defaultLanguage);
            Assert.Equal(new byte[] { 0x89, 0x50, 0x4E, 0x47 }, Convert.FromBase64String(info.logo.iconData).Take(4));
            Assert.NotNull(ConfigHelper.LoadUIConfigData());
        }
    }
}
