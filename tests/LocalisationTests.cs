using I2.Loc;
using Xunit;

public class LocalisationTests
{
    [Fact]
    public void J23_TermsReadInTheCurrentLanguageAndFollowALanguageChange()
    {
        using (var game = new GameBoot())
        {
            var trait = new CharacterTrait { tag = CharacterTrait.Tag.DEADEYE };
            Assert.Equal("English", LocalizationManager.CurrentLanguage);
            Assert.Equal("Deadeye", trait.getName());
            LocalizationManager.CurrentLanguage = "French";
            Assert.Equal("Œil de lynx", trait.getName());
        }
    }
}
