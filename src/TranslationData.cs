using System.Collections.Generic;

namespace IXVEVO.JALRAREN.Utils.MgrTran
{
    /// <summary>
    /// Languages that the translation manager ships resources for.
    /// </summary>
    public static class TranslationData
    {
        /// <summary>
        /// Culture name to native name of each supported language.
        /// </summary>
        public static Dictionary<string, string> SupportedLanguages { get; } = new Dictionary<string, string>
        {
            { "en-US", "English (United States)" },
            { "de-DE", "Deutsch (Deutschland)" }
        };
    }
}
