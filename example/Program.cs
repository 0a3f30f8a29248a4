using IXVEVO.JALRAREN.Utils.MgrTran;

using System;
using System.Collections.Generic;

namespace IXVEVO.JALRAREN.Utils.MgrTran.Example
{
    /// <summary>
    /// Shortest caller of the library.
    /// "native language name" key...: prints the active language and each key's message.
    /// translate projectPath testName: runs the pre-build translation step.
    /// reset path: empties the generated content files.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 3 && args[0] == "translate")
            {
                TranslationHelper helper = new TranslationHelper(args[1], args[2]);
                helper.initializeLocalizedContent();
                foreach (KeyValuePair<string, string> entry in helper.GetResourceStrings(args[1] + "\\Resources\\TRStrings.en.resx"))
                {
                    helper.Translate(entry.Key, entry.Value);
                }
                helper.ExportNewContent();
                return;
            }
            if (args.Length == 2 && args[0] == "reset")
            {
                new TranslationHelper(args[1], "").InitializeGlobalContext(args[1]);
                return;
            }
            TranslationManager.SetActiveLanguageBasedOnNativeName(args[0]);
            Console.WriteLine(TranslationManager.ActiveLanguage);
            for (int i = 1; i < args.Length; i++)
            {
                Console.WriteLine(TranslationManager.GetDisplayMessage(args[i]));
            }
        }
    }
}
