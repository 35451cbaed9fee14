/*
 * Checks that BitmapHelper.GetOutputRatio returns the larger of the width and height scale factors
 * from input to output.
 */
using Xunit;

namespace TextureEncoder
{
    public class BitmapHelperTests
    {
        /// <summary>
        /// For 100x50 to 300x100, the width gives 3.0 and the height 2.0, so the result is 3.0.
        /// </summary>
        [Theory]
        [InlineData(200, 100, 100, 100, 1.0)]
        [InlineData(100, 50, 300, 100, 3.0)]
        public void GetOutputRatioReturnsTheLargerFactor(int W, int H, int OUTW, int OUTH, double ratio)
        {
            Assert.Equal(ratio, BitmapHelper.GetOutputRatio(W, H, OUTW, OUTH));
        }
    }
}
