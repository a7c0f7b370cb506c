// Stand-in for I2 Localization's ScriptLocalization: a term's text in the current language.
namespace I2.Loc
{
    public static class ScriptLocalization
    {
        /// <summary>The term's text in the current language; an unknown term gives the term itself.</summary>
        public static string Get(string term)
        {
            return LocalizationManager.Translate(term);
        }
    }
}
