/*
 * Checks the default values of a newly constructed TextureEncoderConfiguration.
 */
using Xunit;

namespace TextureEncoder
{
    public class TextureEncoderConfigurationTests
    {
        [Fact]
        public void NewConfigurationHasItsDefaults()
        {
            var config = new TextureEncoderConfiguration();
            // Program passes this default straight to WriteDDSHeader, so its headers include a mip
            // chain.
            Assert.True(config.BuildMips);
            Assert.True(config.Savecolordata);
            Assert.Equal(1f, config.XScale);
            Assert.Equal(1f, config.YScale);
        }
    }
}
