using NorviTor.Utils;
using Xunit;

namespace NorviTor.Tests
{
    public class TranslitConverterTests
    {
        [Fact]
        public void CustomerSearchSpellingsMatchCyrillicName()
        {
            // The list filters match a name against every spelling of the typed text.
            var converter = new TranslitConverter();
            Assert.Equal("шапка", converter.TranslitToCyr("shapka"));
            Assert.Equal("ghbdtn", converter.DecodeCyr("привет"));
            Assert.Equal("ivanov", converter.CyrToTranslit("иванов"));
        }
    }
}
