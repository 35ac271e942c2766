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

        [Fact]
        public void LatinTypedNameWithZhJoAndShortIKeepsTheLongerSpelling()
        {
            // zh, jo and i' must be read as ж, ё and й before z, j and ' are read alone.
            var converter = new TranslitConverter();
            Assert.Equal("жук", converter.TranslitToCyr("zhuk"));
            Assert.Equal("ёлка", converter.TranslitToCyr("jolka"));
            Assert.Equal("мой", converter.TranslitToCyr("moi'"));
        }
    }
}
