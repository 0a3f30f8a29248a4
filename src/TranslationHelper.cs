using IXVEVO.Vision.Utils.Logging;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;
using System.Xml.Linq;

namespace IXVEVO.JALRAREN.Utils.MgrTran
{
    /// <summary>
    /// This class will help do translations.
    /// </summary>
    class TranslationHelper
    {
        private static ILogger logger = new LoggerEngine("IXVEVO.Vision.Utils.MgrTran.TranslationHelper", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\IXVEVO\JALRAREN\Logs\HPVDLOG.LOG", RtnCMgrTrans.Code);
        private string newContentFile = "";
        private string fullContentFile = "";
        private ResourceManager rsManager;
        /// <summary>
        /// ReverseLookup is a dictionary mapping content to a resource key.
        /// Because of this relationship, it maintains the uniqueness of content by
        /// only allowing a single unique content value to be used as a key.
        /// </summary>
        private Dictionary<string, string> reverseLookup = new Dictionary<string, string>();

        /// <summary>
        /// NewContent is a dictionary mapping of new (unique) content to a resource key.
        /// </summary>
        private Dictionary<string, string> newContent = new Dictionary<string, string>();

        /// <summary>
        /// FullContent is a dictionary of the entire set of content to a resource key.
        /// </summary>
        private Dictionary<string, string> fullContent = new Dictionary<string, string>();

        List<CultureInfo> supportedCultures;

        string projectPath;
        string testName;
        string resourceName;

        /// <summary>
        /// Result of last operation.
        /// </summary>
        public static LogItem ResultItem { get; private set; }

        /// <summary>
        /// Constructor.
        /// Basic setup is done.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="test"></param>
        /// <param name="resource"></param>
        public TranslationHelper(string path, string test, string resource = "Resources.TRStrings")
        {
            projectPath = path;
            // Both content files sit one folder above projectPath, built by plain string joining,
            // so projectPath is expected to have no trailing backslash.
            newContentFile = projectPath + "\\..\\TRStrings.resx";
            fullContentFile = projectPath + "\\..\\FullContent.resx";
            testName = test;
            // Only the last path segment is kept, so "Resources.TRStrings" stays as it is, while
            // "a\b.resx" becomes "b.resx".
            resourceName = Path.GetFileName(resource);
        }

        /// <summary>
        /// This initializes all the global content.
        /// </summary>
        /// <param name="path"></param>
        public void InitializeGlobalContext(string path)
        {
            logger.Dbg3(0,"Entering InitializeGlobalContext()");
            // Empty out the generated resources
            EmptyResourceXMLFile(path + "\\Resources.TRStrings.resx");
            // make sure that the current file is there and empty
            EmptyResourceXMLFile(path + "\\FullContent.resx");
         }

        /// <summary>
        /// Validates if the content is new coming from Resources.TRStrings.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool IsNewContent(string value)
        {
            logger.Dbg3(0,"Entering IsNewContent()");
            bool resp = false;
            try
            {
                // The manager is created on the first call only; every value is looked up.
                if (rsManager == null)
                    rsManager = new ResourceManager("Resources.TRStrings", Assembly.GetExecutingAssembly());
                // The culture is built from an empty name and only resource sets that are
                // already present are looked at, because tryParents is false.
                if (rsManager.GetResourceSet(CultureInfo.CreateSpecificCulture(""), true, false).GetString(value) == null)
                    resp = true;
            }
            catch (Exception e)
            {
                ResultItem = logger.Error(0, "Couldn't check if it is new content due to " + e.Message);

                // A lookup that fails is treated as new content, so the value is queued for
                // translation rather than being dropped.
                resp = true;
            }
            return resp;
        }

        /// <summary>
        /// Add new content to dictionary to be later exported.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool AddNewContent(string key, string value)
        {
            logger.Dbg3(0,"Entering AddNewContent()");
            bool resp = true;
            try
            {
                // Dictionary.Add throws on a key that is already there; the error is logged, and
                // the first value stays while false is returned.
                newContent.Add(key, value);
            }
            catch (Exception e)
            {
                ResultItem = logger.Error(0, "Couldn't add new content due to " + e.Message);
                resp = false;
            }
            return resp;
        }

        /// <summary>
        /// Keep track of the current list of all key value pairs.
        /// It will ignore a content that has been already there.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool AddToFullContent(string key, string value)
        {
            logger.Dbg3(0,"Entering AddToFullContent()");
            bool resp = true;
            try
            {
                // A key added a second time is refused here in the same way, so fullContent keeps
                // the first value seen for each key.
                fullContent.Add(key, value);
            }
            catch (Exception e)
            {
                ResultItem = logger.Error(0, "Couldn't add to full content due to " + e.Message);
                resp = false;
            }
            return resp;
            }

        /// <summary>
        /// Get a list of supported cultures from the resource file available
        /// on compile directory.
        /// </summary>
        /// <returns></returns>
        private List<CultureInfo> GetCultures()
        {
            logger.Dbg3(0,"Entering GetCultures()");
            // The culture list is worked out once for each instance and then reused, so resource
            // sets added later are not noticed by this instance.
            if (supportedCultures != null)
                return supportedCultures;
            
            supportedCultures = new List<CultureInfo>();
            string msg = "";
            ResourceManager resourceManager = new ResourceManager("Resources.TRStrings", Assembly.GetExecutingAssembly());
            // Every known culture is tried against the embedded resources; a culture counts as
            // supported only if a resource set for it can be loaded without falling back to a
            // parent.
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.AllCultures))
            {
                // en-US and the invariant culture, whose name is empty, are left out, since they
                // are the source language and not a translation target.
                if (culture.ToString().Length > 0 && culture.Name != "en-US")
                {
                    try
                    {
                        if (resourceManager.GetResourceSet(culture, true, false) != null)
                        {
                            msg = "CULTURE: " + culture.NativeName + " : " + culture.EnglishName + " : " + culture.Name;
                            supportedCultures.Add(culture);
                        }
                    }
                    catch (CultureNotFoundException e)
                    {
                        msg = "Couldn't find the culture " + culture.Name + " due to " + e.Message;
                    }
                }
            }
            // Only the last message is logged, and at error level, even when it describes a
            // culture that was found.
            if (msg.Length > 0)
            {
                ResultItem = logger.Error(0, msg);
            }
            return supportedCultures;

        }


        /// <summary>
        /// Initialize the localization file.
        /// </summary>
        public void initializeLocalizedContent()
        {
            logger.Dbg3(0,"Entering initializeLocalizedContent()");

            // Set some basic names for default en-US resource
            resourceName = "TRStrings.en.resx";

            // Now overwrite the reverse lookup with the most recent en-US resource values.
            PopulateReverseLookupFromXML(projectPath + "\\Resources\\" + resourceName, reverseLookup);

            // Load the content to be translated
            ImportContent(newContentFile);
            ImportContent(fullContentFile);

            //empty out all unsupported cultures resource strings
            foreach (CultureInfo culture in GetCultures())
            {
                // Every supported culture file is reset to empty here, so translations are written
                // again from nothing on each run.
                resourceName = "TRStrings." + culture.ToString() + ".resx";
                string resourcePath = projectPath + "\\Resources\\" + resourceName;
                EmptyResourceXMLFile(resourcePath);
            }
        }

        /// <summary>
        /// Add localized strings to cultures.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private bool AddLocalizedString(string key, string value)
        {
            logger.Dbg3(0,"Entering AddLocalizedString()");

            bool resp = true;

            // Create path and append Resources.TRStrings.resx
            // Ex: Build directory \Resources\Resources.TRStrings.resx
            foreach (CultureInfo culture in GetCultures())
            {

                resourceName = "TRStrings." + culture.ToString() + ".resx";
                string resourcePath = projectPath + "\\Resources\\" + resourceName;

                string translation;
                // A value missing from the English file is listed under its own key; its
                // reverseLookup[value] below throws inside the try, so it is reported untranslated.
                string strMessage = testName + "," + culture.ToString() + "," + reverseLookup.GetValueOrDefault(value, key) + "," + value;

                try
                {
                    ResourceManager resourceManager = new ResourceManager("Resources.TRStrings", Assembly.GetExecutingAssembly());
                    // GetResourceSet returns null when a culture has no set, and GetString returns
                    // null when a value is missing; either one lands in the catch below and is
                    // reported as untranslated.
                    translation = resourceManager.GetResourceSet(culture, true, false).GetString(value);
                    // Check if the current value was translated
                    if (translation.Length == 0)
                    {
                        // Each untranslated entry is written to the console as
                        // test,culture,key,value, so the output can be gathered into a list of
                        // text still to translate.
                        Console.WriteLine(strMessage);
                        resp = false;
                    }
                    else // AddToXML if it is translated
                    {
                        AddToXML(resourcePath, reverseLookup[value], translation);
                    }
                }
                catch
                {
                    Console.WriteLine(strMessage);
                    resp = false;
                }
            }
            return resp;
        }

        /// <summary>
        /// Adding Translation to XML file.
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void AddToXML(string resourcePath, string key, string value)
        {
            logger.Dbg3(0,"Entering AddToXML()");

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            // The file has to exist already and hold well-formed XML; Load throws otherwise, and
            // nothing here catches it.
            doc.Load(resourcePath);

            foreach (XmlNode existingElement in doc.SelectNodes("root/data"))
            {
                // An entry whose name already equals the key is not added again.
                if (existingElement.Attributes["name"].Value.Equals(key))
                    return;
            }

            // This is set after Load, so it only affects how the file is saved, not how it was
            // read.
            doc.PreserveWhitespace = true;

            XmlNode root = doc.DocumentElement;
            XmlNode elem = doc.CreateElement("data");

            XmlAttribute attr = doc.CreateAttribute("name");
            attr.Value = key;
            elem.Attributes.Append(attr);

            XmlNode valueElem = doc.CreateElement("value");
            valueElem.InnerText = "" + value;
            elem.AppendChild(valueElem);

            root.AppendChild(elem);
            doc.Save(resourcePath);
        }

        /// <summary>
        /// Empty resource file.
        /// </summary>
        /// <param name="path"></param>
        public void EmptyResourceXMLFile(string path)
        {
            logger.Dbg3(0,"Entering EmptyResourceXMLFile()");
            // The empty template is read from an embedded resource. If that resource is missing,
            // stream is null and CopyTo throws.
            using (var stream = GetType().Assembly
                .GetManifestResourceStream("Data.Empty.resw"))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // FileMode.Create cuts an existing file down to nothing, so anything already in it
                // is lost.
                using (var file = File.Open(path, FileMode.Create))
                {
                    stream.CopyTo(file);
                }
            }
        }

        /// <summary>
        /// Empty resource file.
        /// </summary>
        /// <param name="resourcename"></param>
        private void EmptyResource(string resourcename)
        {
            ResourceWriter resWtr = new ResourceWriter(resourcename);
            resWtr.Close();
        }

        /// <summary>
        /// Parsing reverse lookup content.
        /// </summary>
        /// <param name="xmlFile"></param>
        /// <param name="map"></param>
        public void PopulateReverseLookupFromXML(string xmlFile, Dictionary<string, string> map)
        {
            logger.Dbg3(0,"Entering PopulateReverseLookupFromXML()");
            Dictionary<string, string> lowerCaseValues = new Dictionary<string, string>();
            // The caller's map is cleared before it is filled again, so only the entries from this
            // file are left in it.
            map.Clear();

            var query = from el in XElement.Load(xmlFile).Elements("data")
                        select el;
            foreach (var message in query)
            {
                string key = message.Attribute("name").Value;
                string value = message.Element("value").Value;
                // Duplicates are found without regard to case, so "Save" and "save" count as the
                // same; only the first spelling and its key are kept.
                if (lowerCaseValues.ContainsKey(value.ToLower()))
                {
                    Console.WriteLine("Value already defined:" + value);
                }
                else
                {
                    lowerCaseValues.Add(value.ToLower(), value);
                    map.Add(value, key);
                }
            }
        }

        /// <summary>
        /// This will perform the keys and values for localization.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool Translate(string key, string value)
        {
            logger.Dbg3(0,"Entering Translate()");

            bool resp = true;
            // A key that contains a space stops the whole build step with an exception, not just a
            // false return.
            if (key.Contains(" "))
            {
                Console.WriteLine("Invalid key syntax for name:'" + key + "'. No spaces allowed in key.");
                Console.WriteLine("Program failed. Please fix issues and run again.");
                throw new Exception("Pre build failed!");
            }

            // Every pair goes into the full set, and then it is either queued as new or written
            // out as a translation, never both.
            AddToFullContent(key, value);
            if (IsNewContent(value))
                resp = AddNewContent(key, value);
            else
                resp = AddLocalizedString(key, value);

            return resp;

        }

        /// <summary>
        /// This exports new content found to file Resources.TRStrings.resx
        /// </summary>
        public void ExportNewContent()
        {
            logger.Dbg3(0,"Entering ExportNewContent()");
            foreach (KeyValuePair<string, string> entry in newContent)
            {
                // entry.Value is used as both the name and the value, so the exported files are
                // keyed by the English text and not by the resource key.
                AddToXML(newContentFile, entry.Value, entry.Value);
            }
            foreach (KeyValuePair<string, string> entry in fullContent)
            {
                AddToXML(fullContentFile, entry.Value, entry.Value);
            }
        }

        /// <summary>
        /// Retrieves strings from a resource file.
        /// </summary>
        /// <param name="path">Resource file path.</param>
        /// <returns>Dictionary with strings.</returns>
        public Dictionary<string, string> GetResourceStrings(string path)
        {
            logger.Dbg3(0,"Entering GetResourceStrings()");

            Dictionary<string, string> resp = new Dictionary<string, string>();
            var query = from el in XElement.Load(path).Elements("data")
                        select el;
            foreach (var message in query)
            {
                string key = message.Attribute("name").Value;
                string value = message.Element("value").Value;
                // Add throws if a name appears twice in the file.
                resp.Add(key, value);
            }
            return resp;
        }

        /// <summary>
        /// This will take a content file and read its entries.
        /// If the file doesn't exist, an empty one is created.
        /// </summary>
        /// <param name="contentFile"></param>
        private void ImportContent(string contentFile)
        {
            logger.Dbg3(0,"Entering ImportContent()");

            // If the file is missing, an empty template is created in its place so that later
            // AddToXML calls can load it.
            if (!File.Exists(contentFile))
            {
                EmptyResourceXMLFile(contentFile);
                return;
            }
            var query = from el in XElement.Load(contentFile).Elements("data")
                        select el;
            // The entries are read but not stored anywhere, so the only lasting effect is that a
            // malformed file throws here.
            foreach (var message in query)
            {
                string key = message.Attribute("name").Value;
                string value = message.Element("value").Value;
            }
        }

    }
}
