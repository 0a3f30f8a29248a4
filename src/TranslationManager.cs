using IXVEVO.Vision.Utils.Logging;

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml;

namespace IXVEVO.JALRAREN.Utils.MgrTran
{
    /// <summary>
    /// TranslationManager class handles loaded resource file and
    /// extracts the message based on active language code and messageID.
    /// </summary>
    public class TranslationManager
    {
        private static ILogger logger = new LoggerEngine("IXVEVO.Vision.Utils.MgrTran.TranslationManager", Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\IXVEVO\JALRAREN\Logs\HPVDLOG.LOG", RtnCMgrTrans.Code);

        ///<summary>
        /// Default location of the translated resource
        ///</summary>
        ///<remarks>
        /// Translated resource path stored in this property will be used to create a
        /// resource manager in GetDisplayMessage() method.
        /// Default location of "IXVEVO.JALRAREN.Utils.MgrTran.Resources.TRStrings"
        ///</remarks>
        private static string localizedResource = "IXVEVO.JALRAREN.Utils.MgrTran.Resources.TRStrings";

        /// <summary>
        /// The result of the last operation.
        /// </summary>
        public static LogItem ResultItem { get; private set; }

        private const string defaultLanguage = "en-US";

        /// <summary>
        /// Default resource manager object
        /// </summary>
        private static ResourceManager rsManager = null;

        /// <summary>
        /// Major activeLanguage value
        /// </summary>
        private static string activeLanguage = CultureInfo.CurrentUICulture.Name;

        /// <summary>
        /// ResourceCulture object identifies a language and region type, using an accepted industry standard naming convention.
        /// </summary>
        private static CultureInfo resourceCulture = new CultureInfo(activeLanguage);

        /// <summary>
        /// Construct a TranslationManager
        /// </summary>
        public TranslationManager()
        {

        }

        /// <summary>
        /// Active language to use is defined here.
        /// </summary>
        public static string ActiveLanguage
        {
            get { return activeLanguage; }
            set
            {
                activeLanguage = value;
                //set culture
                resourceCulture = new CultureInfo(activeLanguage);
            }
        }

        /// <summary>
        /// Given a native name for a language, set the Active Language to match native name.
        /// If not found, set language to defaultLanguage
        /// </summary>
        /// <param name="nativeName"></param>
        public static void SetActiveLanguageBasedOnNativeName(string nativeName)
        {
            Dictionary<string, string> dictionary = GetSupportedLanguages();
            // The language is reset to en-US first, so a native name that matches nothing ends up
            // as en-US and not the previous language.
            ActiveLanguage = defaultLanguage;
            foreach (KeyValuePair<string, string> entry in dictionary)
            {
                if (entry.Value == nativeName)
                {
                    ActiveLanguage = entry.Key;
                    return;
                }
            }
        }

        /// <summary>
        /// Dictionary of supported languages
        /// 
        /// </summary>
        public static Dictionary<string, string> GetSupportedLanguages()
        {
            return TranslationData.SupportedLanguages;
        }

        /// <summary>
        /// Lazy initialization of resource manager object.
        /// If resource manager object has already been created, then return
        /// privately held resource manager object
        /// </summary>
        /// <value>ResourceManager instance</value>
        private static ResourceManager ResourceManager
        {
            get
            {
                if (rsManager == null)
                {
                    try
                    {
                        // A culture set earlier through the Culture property is kept.
                        resourceCulture = resourceCulture ?? new CultureInfo(ActiveLanguage);
                        rsManager = new ResourceManager(localizedResource, Assembly.GetExecutingAssembly());
                    }
                    catch (Exception e)
                    {
                        // On failure rsManager stays null, so every caller after this gets a
                        // NullReferenceException.
                        ResultItem = logger.Error(0, "Couldn't create Resource Manager due to " + e.Message);
                    }
                }
                return rsManager;
            }
        }

        /// <summary>
        /// Get the current culture in use by the TranslationManager
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                // Only the culture is changed here, not activeLanguage, so GetLocalizedContent can
                // use a different language from GetDisplayMessage.
                resourceCulture = value;
            }
        }

        /// <summary>
        /// This function will retrieve the content of the active language.
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetLocalizedContent()
        {
            logger.Dbg3(0, "Entering GetLocalizedContent()");

            ResourceManager rsManager = ResourceManager;
            ResourceSet localContent = null;

            string language = ActiveLanguage;

            ResultItem = logger.Dbg2(0, String.Format("CurrentUICulture:{0}", language));

            // Determine which resourceset to be used.
            // if no language is passed in, look for the current OS language
            // otherwise, look for the respective resource.
            try
            {
                // Because of the getter, language equals ActiveLanguage; an empty name means the
                // OS UI culture is used.
                if (String.IsNullOrEmpty(language))
                {
                    localContent = rsManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true);
                }
                else
                {
                    localContent = rsManager.GetResourceSet(CultureInfo.CreateSpecificCulture(language), true, true);
                }
            }
            catch (Exception e)
            {
                ResultItem = logger.Error(0, string.Format("Couldn't get localized content to {0} from:{1}", language, e.Message));

                ResultItem = logger.Error(0, "Resetting language to English");
                // The fallback call is not inside the try, so a failure for en-US as well escapes
                // to the caller.
                localContent = rsManager.GetResourceSet(CultureInfo.CreateSpecificCulture(defaultLanguage), true, true);
            }

            return FillResourceDictionary(localContent);
        }

        /// <summary>
        /// Get the key, value pairs from a resource file.
        /// </summary>
        /// <param name="localContent"></param>
        /// <returns></returns>
        private static Dictionary<string, string> FillResourceDictionary(ResourceSet localContent)
        {
            logger.Dbg3(0, "Entering FillResourceDictionary()");

            Dictionary<string, string> contentMap = new Dictionary<string, string>();

            // Getting key value pairs from resource file.
            foreach (DictionaryEntry entry in localContent)
            {
                contentMap.Add(entry.Key.ToString(), entry.Value.ToString());
            }

            return contentMap;
        }

        /// <summary>
        /// This function will empty out a given resource file.
        /// </summary>
        /// <param name="path"></param>
        public static void EmptyResourceXMLFile(string path)
        {
            logger.Dbg3(0, "Entering EmptyResourceXMLFile()");
            try
            {
                // The file, created if missing, is left as the empty resource template.
                using (Stream emptyContents = Assembly.GetExecutingAssembly().GetManifestResourceStream("Data.Empty.resw"))
                using (FileStream file = File.Create(path))
                {
                    emptyContents.CopyTo(file);
                }
            }
            catch (Exception e)
            {
                ResultItem = logger.Error(0, "Couldn't empty resource file " + path + " due to " + e.Message);
            }
        }

        /// <summary>
        /// This will add a translation into an XML file. It will create the file first if necessary.
        /// </summary>
        /// <param name="resourcePath"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddToXML(string resourcePath, string key, string value)
        {
            logger.Dbg3(0, "Entering AddToXML()");

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            if (!File.Exists(resourcePath))
            {
                // A missing file is created from the empty resource template.
                EmptyResourceXMLFile(resourcePath);
            }
            try
            {
                doc.Load(resourcePath);

                foreach (XmlNode existingElement in doc.SelectNodes("root/data"))
                {
                    if (existingElement.Attributes["name"].Value.Equals(key))
                        return;
                }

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
            catch (Exception e)
            {
                ResultItem = logger.Error(0, "Couldn't add xml node due to " + e.Message);
            }
        }

        /// <summary>
        /// Get the translations of a key, value set into multiple languages.
        /// </summary>
        /// <param name="keyVals"></param>
        /// <param name="workPath"></param>
        /// <returns></returns>
        public static Dictionary<string, List<KeyValuePair<string, string>>>
            GetTranslations(List<KeyValuePair<string, string>> keyVals, string workPath)
        {
            logger.Dbg3(0, "Entering GetTranslations()");

            //Set up the dictionary we are returning
            Dictionary<string, List<KeyValuePair<string, string>>> returnMap = new Dictionary<string, List<KeyValuePair<string, string>>>();

            //Create resources for all the supported languages
            foreach (string culture in TranslationData.SupportedLanguages.Keys)
            {
                List<KeyValuePair<string, string>> masterList = new List<KeyValuePair<string, string>>();

                // Each culture's messages are looked up in that culture. Each keyVal's Value is the
                // lookup key and its Key is kept as the result key.
                Dictionary<string, string> resourceDict = FillResourceDictionary(ResourceManager.GetResourceSet(CultureInfo.CreateSpecificCulture(culture), true, true));
                logger.Dbg2(0, String.Format("Localized message count:{0}", resourceDict.Count));

                foreach (KeyValuePair<string, string> keyVal in keyVals)
                {
                    string key = keyVal.Value;
                    // If no translation is found, the key itself is returned, so there is always a
                    // message for each entry.
                    string msg = key;
                    if (resourceDict.ContainsKey(key))
                    {
                        msg = resourceDict[key];
                    }
                    masterList.Add(new KeyValuePair<string, string>(keyVal.Key, msg));
                }
                returnMap.Add(culture, masterList);
            }
            return returnMap;
        }

        /// <summary>
        /// Get a localized message based on a passed in message ID.
        /// </summary>
        /// <param name="messageKey"></param>
        /// <returns></returns>
        public static string GetDisplayMessage(string messageKey)
        {
            logger.Dbg3(0, "Entering GetDisplayMessage()");

            logger.Dbg2(0, String.Format("resourceCulture.Name:{0}", resourceCulture.Name));
            // This throws a NullReferenceException if the manager could not be created. A null or
            // empty key goes straight to GetString and is not caught by the fallback check below.
            string messageValue = ResourceManager.GetString(messageKey, resourceCulture);

            if (messageValue == null && messageKey != null && messageKey.Trim().Length > 0)
            {
                // This is our idea, we are just formatting the message key to see something instead of nothing
                messageValue = GetDefaultMessage(messageKey);

                logger.Dbg2(0, String.Format("messageValue:{0}", messageValue));
            }

            return messageValue;
        }

        /// <summary>
        /// Get the messages of the active language whose key starts with passed in string.
        /// </summary>
        /// <param name="partialMessage"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetMessagesThatContainPrefix(string partialMessage)
        {
            logger.Dbg3(0, "Entering GetMessagesThatContainPrefix()");

            // ToLower runs before the null check, so a null prefix throws and is never checked.
            // The match ignores case, e.g. "ab" matches key "ABC".
            string message = partialMessage.ToLower();
            Dictionary<string, string> returnDictionary = new Dictionary<string, string>();
            if (message != null && message.Trim().Length > 0)
            {
                Dictionary<string, string> localContent = GetLocalizedContent();
                if (localContent != null)
                {
                    foreach (KeyValuePair<string, string> entry in localContent)
                    {
                        int itemLength = message.Length;
                        if (entry.Key.Length >= itemLength)
                        {
                            if (entry.Key.Substring(0, itemLength).ToLower() == message)
                            {
                                // Keys in a resource set are unique, so Add cannot fail here on a
                                // duplicate.
                                returnDictionary.Add(entry.Key, entry.Value);
                                logger.Dbg2(0, String.Format("Message added:{0} [{1}]", entry.Key, entry.Value));
                            }
                        }
                    }
                }
            }
            return returnDictionary;
        }


        /// <summary>
        /// Get en_US message that starts with passed in string.  
        /// This is only for debugging.  Normal logic should use GetMessagesThatContainPrefix
        /// </summary>
        /// <param name="partialMessage"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetDefaultMessagesThatContainPrefix(string partialMessage)
        {
            logger.Dbg3(0, "Entering GetDefaultMessagesThatContainPrefix()");

            string message = partialMessage.ToLower();
            Dictionary<string, string> returnDictionary = new Dictionary<string, string>();
            Dictionary<string, string> localContent = new Dictionary<string, string>();
            ResourceManager rsManager = ResourceManager;
            if (message != null && message.Trim().Length > 0)
            {
                localContent = FillResourceDictionary(rsManager.GetResourceSet(CultureInfo.CreateSpecificCulture(defaultLanguage), true, true));
                if (localContent != null)
                {
                    foreach (KeyValuePair<string, string> entry in localContent)
                    {
                        int itemLength = message.Length;
                        if (entry.Key.Length >= itemLength)
                        {
                            if (entry.Key.Substring(0, itemLength).ToLower() == message)
                            {
                                returnDictionary.Add(entry.Key, entry.Value);
                                logger.Dbg2(0, String.Format("Message added:{0} [{1}]", entry.Key, entry.Value));
                            }
                        }
                    }
                }
            }

            return returnDictionary;
        }

        /// <summary>
        /// This will return a list of all message identifiers that start with a given prefix.
        /// </summary>
        /// <param name="idPrefix"></param>
        /// <returns></returns>
        public static IList<string> GetMessageIDsWithPrefix(string idPrefix)
        {
            logger.Dbg3(0, "Entering GetMessageIDsWithPrefix()");
            string incomingPrefix = idPrefix.ToLower();
            IList<string> messageIDs = new List<string>();
            if (!String.IsNullOrEmpty(incomingPrefix))
            {
                // As in the other lookups, IDs come from ActiveLanguage. A null idPrefix throws at
                // ToLower above.
                foreach (DictionaryEntry entry in ResourceManager.GetResourceSet(CultureInfo.CreateSpecificCulture(ActiveLanguage), true, true))
                {
                    if (((string)entry.Key).Length >= incomingPrefix.Length)
                    {
                        if (((string)entry.Key).ToLower().Substring(0, incomingPrefix.Length) == incomingPrefix)
                        {
                            messageIDs.Add((string)entry.Key);
                            logger.Dbg2(0, String.Format("MessageID added:{0}", entry.Key));
                        }
                    }
                }
            }
            return messageIDs;
        }

        /// <summary>
        /// Get the same translated message as the ActiveLanguage.
        /// </summary>
        /// <param name="messageKey"></param>
        /// <returns></returns>
        private static string GetDefaultMessage(string messageKey)
        {
            logger.Dbg3(0, "Entering GetDefaultMessage()");

            string messageValue = messageKey;
            if (messageKey != null && messageKey.Trim().Length > 0)
            {
                Dictionary<string, string> localContent = GetLocalizedContent();
                if (localContent != null)
                {
                    if (localContent.ContainsKey(messageKey))
                    {
                        localContent.TryGetValue(messageKey, out messageValue);
                    }
                }
            }

            logger.Dbg2(0, String.Format("Message Value:{0}", messageValue));
            return messageValue;
        }

        /// <summary>
        ///Default location of the translated resource
        ///</summary>
        ///<remarks>
        /// Translated resource path stored in this property will be used to create a
        /// resource manager in GetDisplayMessage() method.
        /// Default location of "IXVEVO.JALRAREN.Utils.MgrTran.Resources.TRStrings"
        ///</remarks>
        public static string LocalizedResource
        {
            get { return localizedResource; }
            set
            {
                // An empty value, or the same value again, is ignored, so the existing manager and
                // its cached sets are kept.
                if (!(String.IsNullOrEmpty(value)) && (localizedResource != value))
                {
                    localizedResource = value;
                    SetResourceManager(value);
                }
            }
        }

        ///<summary>
        ///Method that sets the private static instance of resource manager.
        ///</summary>
        ///<param name="resourcePath">Path of the resource file to be loaded.</param>
        private static void SetResourceManager(string resourcePath)
        {
            try
            {
                logger.Dbg3(0, "Setting ResourceManager with path: " + resourcePath);
                resourceCulture = new CultureInfo(ActiveLanguage);
                rsManager = new ResourceManager(resourcePath, Assembly.GetExecutingAssembly());
            }
            catch (Exception e)
            {
                ResultItem = logger.Error(0, "Couldn't create Resource Manager due to " + e.Message);
            }
        }
    }
}
