/*
 * Runs TranslationHelper against small .resx files that the tests write themselves. WriteResx
 * builds each input file, and Entries reads an output file back as name/value pairs in document
 * order, which is the order the assertions compare. One test drives the whole step: initialise,
 * translate each English entry, then export. The others cover a key with a space, the emptying of
 * generated files and the reverse lookup.
 */
using IXVEVO.JALRAREN.Utils.MgrTran;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace IXVEVO.JALRAREN.Utils.MgrTran.Tests
{
    /// <summary>
    /// Tests of the pre-build translation step, each in a temporary folder. The helper's paths are
    /// Windows-style, so on Linux its files lie in that folder with backslashes in their names.
    /// </summary>
    public class TranslationHelperTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own fresh temporary
        /// folder.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;
        private readonly string projectPath;

        public TranslationHelperTests()
        {
            // Nothing creates this directory; the files built from it live directly in the
            // temporary folder.
            projectPath = Path.Combine(folder, "proj");
        }

        public void Dispose()
        {
            // The recursive delete also removes every file the helper wrote under backslash names.
            Directory.Delete(folder, true);
        }

        [Fact]
        public void TranslateWritesTranslationsListsTheRestAndExportsNewContent()
        {
            // Label_Cancel and Button_Cancel share the value "Cancel", so the second is reported
            // as a duplicate. Label_New and Label_Other carry values that are new.
            WriteResx(projectPath + "\\Resources\\TRStrings.en.resx",
                ("Label_New", "Brand new"), ("Label_Cancel", "Cancel"), ("Button_Cancel", "Cancel"), ("Label_Flash", "Flash"), ("Label_Other", "Other new"));
            TranslationHelper helper = new TranslationHelper(projectPath, "test");
            StringWriter console = new StringWriter();
            // The helper reports to the console, so output is captured and restored in finally, so
            // a failing assertion leaves no later test writing into the StringWriter.
            TextWriter startOut = Console.Out;
            Console.SetOut(console);
            try
            {
                // This is called before any Translate call, the same order the example's translate
                // command uses.
                helper.initializeLocalizedContent();
                foreach (KeyValuePair<string, string> entry in helper.GetResourceStrings(projectPath + "\\Resources\\TRStrings.en.resx"))
                {
                    helper.Translate(entry.Key, entry.Value);
                }
                // A translated value that the English file lacks is listed, not thrown.
                Assert.False(helper.Translate("Label_Close", "Close"));
                helper.ExportNewContent();
            }
            finally
            {
                Console.SetOut(startOut);
            }

            // Only Label_Cancel gets a German entry; new, duplicate and untranslated values write
            // nothing to the German file.
            Assert.Equal(new[] { ("Label_Cancel", "Abbrechen") }, Entries(projectPath + "\\Resources\\TRStrings.de.resx"));
            // The expected output has the duplicate report first, then one
            // "testName,language,key,value" line per untranslated key, in call order. Trim drops
            // the final newline, so Split yields no empty last element.
            Assert.Equal(new[] { "Value already defined:Cancel", "test,de,Label_Flash,Flash", "test,de,Label_Close,Close" },
                console.ToString().Trim().Split(Environment.NewLine));
            // The file one level above the project is keyed by the value itself and holds only the
            // two new values.
            Assert.Equal(new[] { ("Brand new", "Brand new"), ("Other new", "Other new") }, Entries(projectPath + "\\..\\TRStrings.resx"));
            // The full-content file lists each distinct value in call order, "Cancel" once and
            // "Close" last.
            Assert.Equal(new[] { "Brand new", "Cancel", "Flash", "Other new", "Close" },
                Entries(projectPath + "\\..\\FullContent.resx").Select(e => e.Item1));
        }

        [Fact]
        public void KeyWithASpaceStopsTheStep()
        {
            TranslationHelper helper = new TranslationHelper(projectPath, "test");

            // Assert.Throws requires exactly System.Exception, not a derived type.
            Assert.Throws<Exception>(() => helper.Translate("Label Cancel", "Cancel"));
        }

        [Fact]
        public void InitializeGlobalContextLeavesEmptyTemplates()
        {
            string path = Path.Combine(folder, "gen");
            // Both files start with an entry, so emptying them is visible.
            WriteResx(path + "\\Resources.TRStrings.resx", ("Label_Cancel", "Cancel"));
            WriteResx(path + "\\FullContent.resx", ("Cancel", "Cancel"));

            new TranslationHelper(projectPath, "test").InitializeGlobalContext(path);

            foreach (string file in new[] { path + "\\Resources.TRStrings.resx", path + "\\FullContent.resx" })
            {
                Assert.Empty(Entries(file));
                // The four resheader elements of a .resx template must survive the emptying.
                Assert.Equal(4, XElement.Load(file).Elements("resheader").Count());
            }
        }

        [Fact]
        public void ReverseLookupKeepsTheFirstSpellingOfAValue()
        {
            string file = Path.Combine(folder, "en.resx");
            // "Save" and "save" differ only in case. The expected map keeps just the first
            // spelling and drops the "Old" entry that was there before the call.
            WriteResx(file, ("Label_Save", "Save"), ("Prompt_Save", "save"), ("Label_Close", "Close"));
            Dictionary<string, string> map = new Dictionary<string, string> { { "Old", "Label_Old" } };

            new TranslationHelper(projectPath, "test").PopulateReverseLookupFromXML(file, map);

            Assert.Equal(new Dictionary<string, string> { { "Save", "Label_Save" }, { "Close", "Label_Close" } }, map);
        }

        private static void WriteResx(string path, params (string, string)[] entries)
        {
            // The files have data elements only, with no resheader.
            new XElement("root", entries.Select(e => new XElement("data", new XAttribute("name", e.Item1), new XElement("value", e.Item2))))
                .Save(path);
        }

        private static (string, string)[] Entries(string path)
        {
            return XElement.Load(path).Elements("data").Select(e => ((string)e.Attribute("name"), (string)e.Element("value"))).ToArray();
        }
    }
}
