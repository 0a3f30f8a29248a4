/*
 * Tests the static TranslationManager against its compiled en-US and de-DE string resources and
 * the .resx file helpers. Because the class keeps its state in static members, each test instance
 * records the active language at construction and puts it back in Dispose. The test that switches
 * LocalizedResource restores it in finally. The file tests work on randomly named files in the
 * temporary directory.
 */
using IXVEVO.JALRAREN.Utils.MgrTran;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Xunit;

// TranslationManager is static: its tests must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IXVEVO.JALRAREN.Utils.MgrTran.Tests
{
    /// <summary>
    /// Tests of TranslationManager; each leaves the active language as it found it.
    /// </summary>
    public class TranslationManagerTests : IDisposable
    {
        /// <summary>
        /// This runs before the test body, so Dispose restores whatever language was active when
        /// the test began.
        /// </summary>
        private readonly string startLanguage = TranslationManager.ActiveLanguage;

        public void Dispose()
        {
            TranslationManager.ActiveLanguage = startLanguage;
        }

        [Fact]
        public void NativeNameChoosesItsCultureAndAnUnknownOneFallsBackToEnglish()
        {
            TranslationManager.SetActiveLanguageBasedOnNativeName("Deutsch (Deutschland)");
            Assert.Equal("de-DE", TranslationManager.ActiveLanguage);

            // A native name missing from the supported languages sets en-US rather than leaving
            // de-DE active.
            TranslationManager.SetActiveLanguageBasedOnNativeName("Klingon");
            Assert.Equal("en-US", TranslationManager.ActiveLanguage);
        }

        [Fact]
        public void DisplayMessageFallsBackToEnglishThenToTheKey()
        {
            TranslationManager.ActiveLanguage = "de-DE";

            Assert.Equal("Abbrechen", TranslationManager.GetDisplayMessage("Label_Cancel"));
            // The expected "Menu About" is the English text, returned while German is active. An
            // ID with no entry comes back unchanged.
            Assert.Equal("Menu About", TranslationManager.GetDisplayMessage("Label_Menu_About"));
            Assert.Equal("No_Such_Key", TranslationManager.GetDisplayMessage("No_Such_Key"));
        }

        [Fact]
        public void CultureChosenBeforeTheFirstLookupIsKept()
        {
            TranslationManager.ActiveLanguage = "en-US";
            // As in a new process, the resource manager is not made yet.
            typeof(TranslationManager).GetField("rsManager", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // The culture is set while the resource manager field is null; the lookup that follows
            // must still return German.
            TranslationManager.Culture = new CultureInfo("de-DE");

            Assert.Equal("Abbrechen", TranslationManager.GetDisplayMessage("Label_Cancel"));
        }

        [Fact]
        public void PrefixSearchesIgnoreCaseAndAnEmptyPrefixFindsNothing()
        {
            TranslationManager.ActiveLanguage = "en-US";

            // The prefix is given in upper case yet matches the three Label_Tab_ keys, so matching
            // ignores case.
            Dictionary<string, string> messages = TranslationManager.GetMessagesThatContainPrefix("LABEL_TAB_");
            Assert.Equal(3, messages.Count);
            Assert.Equal("Tab Info", messages["Label_Tab_Info"]);
            // The IDs are sorted before comparing, so the test doesn't depend on the order they
            // are returned in.
            Assert.Equal(new[] { "Label_Tab_Info", "Label_Tab_Troubleshooting", "Label_Tab_Updates" },
                TranslationManager.GetMessageIDsWithPrefix("label_tab_").OrderBy(id => id));

            // An empty prefix is expected to return nothing rather than every message.
            Assert.Empty(TranslationManager.GetMessagesThatContainPrefix(""));
            Assert.Empty(TranslationManager.GetMessageIDsWithPrefix(""));
        }

        [Fact]
        public void LocalizedResourceSwitchesToTheReturnCodes()
        {
            string startResource = TranslationManager.LocalizedResource;
            try
            {
                // The table is chosen by its full resource base name. The return-code key resolves
                // only in that table.
                TranslationManager.LocalizedResource = "IXVEVO.JALRAREN.Utils.MgrTran.Resources.JALRAREN.CDXTRStrings";
                Assert.Equal("Return code 000001", TranslationManager.GetDisplayMessage("JALRARENReturnCode_000001"));
            }
            finally
            {
                TranslationManager.LocalizedResource = startResource;
            }
        }

        [Fact]
        public void TranslationsAreLookedUpInEachLanguage()
        {
            TranslationManager.ActiveLanguage = "de-DE";
            List<KeyValuePair<string, string>> keyVals = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("cancel", "Label_Cancel"),
                new KeyValuePair<string, string>("unknown", "No_Such_Key")
            };

            // The result is keyed by culture name. Each list keeps the caller's keys in input
            // order and replaces each message ID with its text in that language.
            Dictionary<string, List<KeyValuePair<string, string>>> translations = TranslationManager.GetTranslations(keyVals, "");

            Assert.Equal("Abbrechen", translations["de-DE"][0].Value);
            Assert.Equal("Cancel", translations["en-US"][0].Value);
            Assert.Equal("cancel", translations["en-US"][0].Key);
            // An unknown ID is kept as its own value, as in GetDisplayMessage.
            Assert.Equal("No_Such_Key", translations["de-DE"][1].Value);
        }

        [Fact]
        public void ResourceFileIsCreatedEmptiedAndGetsEachKeyOnce()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".resx");
            try
            {
                // The first call creates the file. Adding the same key again adds nothing, while
                // "Abbrechen" as a name is a different key and is added.
                TranslationManager.AddToXML(path, "Label_Cancel", "Abbrechen");
                TranslationManager.AddToXML(path, "Label_Cancel", "Abbrechen");
                TranslationManager.AddToXML(path, "Abbrechen", "Cancel");
                Assert.Equal(new[] { "Label_Cancel", "Abbrechen" }, Names(path));

                // Emptying removes every data element but keeps the four resheader elements.
                TranslationManager.EmptyResourceXMLFile(path);
                Assert.Empty(Names(path));
                Assert.Equal(4, XElement.Load(path).Elements("resheader").Count());

                // After emptying, only the newly added key is present.
                TranslationManager.AddToXML(path, "Label_Close", "Schließen");
                Assert.Equal(new[] { "Label_Close" }, Names(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AddingToAFileInAMissingFolderLeavesAnError()
        {
            // The random folder is never created, so the write can't succeed.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "TRStrings.resx");

            TranslationManager.AddToXML(path, "Label_Cancel", "Abbrechen");

            // The failure shows up in ResultItem at level Error rather than as an exception out of
            // AddToXML.
            Assert.Equal("Error", TranslationManager.ResultItem.Level);
            Assert.StartsWith("Couldn't add xml node", TranslationManager.ResultItem.Message);
        }

        private static IEnumerable<string> Names(string path)
        {
            return XElement.Load(path).Elements("data").Select(e => (string)e.Attribute("name"));
        }
    }
}
