/*
 * Checks that License.Validate, called with a product name or a Product value, returns false for
 * both keys and shows exactly one message box titled with that product.
 */
using System.Linq;
using BelbeRel;
using ObdaZo;
using Xunit;

namespace Tests
{
    public class ObdaZoTests
    {
        [Theory]
        [InlineData("demo")]
        [InlineData("0101209912345678")]
        public void ValidateRefusesWithTheWarningBox(string key)
        {
            bool valid = true;
            var boxes = Ui.Answer(() => valid = License.Validate("Station", 400, 1, key));
            Assert.False(valid);
            Assert.Equal("Station", boxes.Single().Text);

            boxes = Ui.Answer(() => valid = License.Validate(Product.Takeaway, 1, key));
            Assert.False(valid);
            Assert.Equal("Takeaway", boxes.Single().Text);
        }
    }
}
