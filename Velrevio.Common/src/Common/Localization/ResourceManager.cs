/*
 * A lazily created shared instance reads the supported languages from an embedded Languages.xml as
 * pairs of title and abbreviation. It keeps the chosen abbreviation through RegistryHelper and
 * serves strings from per-language dictionaries. A dictionary is built from embedded Strings.xml
 * resources on the first request for that language and cached after that. Lookups go through
 * GetResource, then LoadResources, then LoadResource, then LoadResourceFile. A missing string
 * falls back to its own key. Titles are what the UI shows and what SetLanguage takes, while
 * abbreviations are what is saved, cached and turned into cultures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;

namespace Velrevio.Common.Localization
{
    public class ResourceManager
    {
        /// <summary>
        /// Registry name used as both the key and the value name for the saved language code.
        /// </summary>
        private const string CURRENT_LANG = "UILanguage";

        static ResourceManager _current;
        /// <summary>
        /// Created on first access and shared by all callers, including both markup extensions;
        /// nothing here replaces it.
        /// </summary>
        public static ResourceManager Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new ResourceManager();
                }
                return _current;
            }
        }
        /// <summary>
        /// Holds whichever dictionary GetResource returned last, and each call overwrites it, so
        /// read the return value rather than this field.
        /// </summary>
        private Dictionary<string, object> _resources;

        /// <summary>
        /// Maps each title in Languages.xml to its abbreviation in file order, and DefaultCulture
        /// relies on that order.
        /// </summary>
        Dictionary<string, string> _supportedLanguages = null;
        string _CurrentLanguage;

        /// <summary>
        /// Per-language string dictionaries, filled once per language by GetResource and never
        /// removed.
        /// </summary>
        Dictionary<string, Dictionary<string, object>> resourcesForLanguages = new Dictionary<string, Dictionary<string, object>>();


        CultureInfo _defaultCulture;

        /// <summary>
        /// A duplicate title in Languages.xml makes Add throw here, so the shared instance is never
        /// created.
        /// </summary>
        public ResourceManager()
        {
            _supportedLanguages = new Dictionary<string, string>();

            Assembly assembly = Assembly.GetExecutingAssembly();            
            Stream stream = assembly.GetManifestResourceStream(LanguagesFolder + "Languages.xml");
            XmlDocument document = new XmlDocument();
            document.Load(stream);

            foreach (XmlNode node in document.SelectSingleNode("languages").ChildNodes)
            {
                // Each child node needs both a title and an abbreviation attribute.
                _supportedLanguages.Add(node.Attributes["title"].Value,node.Attributes["abbreviation"].Value);
            }

            // Reading CurrentLanguage pulls the saved code from the registry. If that is still
            // empty, "en" is stored through the setter, so it is also saved.
            if (string.IsNullOrEmpty(CurrentLanguage))
            {
                CurrentLanguage = "en";
            }
        }

        /// <summary>
        /// Holds an abbreviation such as "en", not a title. The getter asks the registry while the
        /// field is empty, and any exception there falls back to "en" without saving it.
        /// </summary>
        public string CurrentLanguage
        {
            get
            {
                if (string.IsNullOrEmpty(_CurrentLanguage))
                {
                    try
                    {
                        _CurrentLanguage = RegistryHelper.LoadValue(CURRENT_LANG, CURRENT_LANG);
                    }
                    catch
                    {
                        _CurrentLanguage = "en";
                    }
                }

                return _CurrentLanguage;
            }

            set
            {
                // The registry is written only on a real change, so assigning the same code again
                // writes nothing.
                if (_CurrentLanguage != value)
                {
                    _CurrentLanguage = value;
                    RegistryHelper.SaveValue(CURRENT_LANG, CURRENT_LANG, value);
                }
            }
        }

        /// <summary>
        /// Two-letter code of the first listed language, not of CurrentLanguage.
        /// </summary>
        public string DefaultLanguage
        {
            get { return DefaultCulture.TwoLetterISOLanguageName; }
        }

        /// <summary>
        /// Prefix of the embedded resource names; language files are looked up as prefix + code +
        /// ".Strings.xml".
        /// </summary>
        protected static string LanguagesFolder
        {
            get
            {
                string languagesFolder = string.Empty;
                if (string.IsNullOrEmpty(languagesFolder))
                {
                    languagesFolder = "Velrevio.Common.Localization.Languages.";
                }

                return languagesFolder;
            }
        }

        public string GetString(string resourceName)
        {
            return GetString(resourceName, CurrentLanguage);
        }

        /// <summary>
        /// Missing entries come back as the name itself. For example, GetString("attention") with
        /// no such entry returns "attention", so an absent translation shows its key instead of
        /// failing.
        /// </summary>
        public string GetString(string name, string language)
        {
            string result = GetStringNullable(name, language);
            if (result == null)
                return name;
            return result;
        }

        /// <summary>
        /// Returns null when the name is absent, which lets callers tell a missing entry from one
        /// whose text equals its key.
        /// </summary>
        public string GetStringNullable(string name, string language)
        {
            var resource = GetResource(language);
            return resource.ContainsKey(name) ? (string)resource[name] : null;
        }

        public string GetStringNullable(string resourceName)
        {
            return GetStringNullable(resourceName, CurrentLanguage);
        }

        /// <summary>
        /// Titles in Languages.xml order, copied into a new list on each read.
        /// </summary>
        public List<string> SupportedLanguages
        {
            get
            {
                return _supportedLanguages.Keys.ToList();
            }
        }

        /// <summary>
        /// language is a title, not an abbreviation. On Yes the abbreviation is saved, a new
        /// process is started from the application's assembly and this one shuts down. On No
        /// nothing changes and false is returned. An unlisted title throws KeyNotFoundException
        /// after the user confirms.
        /// </summary>
        public bool SetLanguageAndRestart(string language)
        {
            if (Microsoft.Windows.Controls.MessageBox.Show(ResourceManager.Current.GetString("message_changing_language"), ResourceManager.Current.GetString("attention"), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                CurrentLanguage = _supportedLanguages[language];
                Process.Start(Application.ResourceAssembly.Location);
                Application.Current.Shutdown();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps a title to its abbreviation and saves it without a restart; strings already handed
        /// out keep their old text.
        /// </summary>
        public void SetLanguage(string language)
        {
            CurrentLanguage = _supportedLanguages[language];
        }

        /// <summary>
        /// Reverse lookup from abbreviation to title. Single throws when no title, or more than
        /// one, has the current code, for example when the registry holds a code not listed in
        /// Languages.xml.
        /// </summary>
        public string GetCurrentLanguage()
        {
            return _supportedLanguages.Single(l => l.Value == CurrentLanguage).Key;
        }

        /// <summary>
        /// Built once from the first listed language and cached; an empty list throws
        /// InvalidOperationException.
        /// </summary>
        public CultureInfo DefaultCulture
        {
            get
            {
                if (_defaultCulture == null)
                {
                    if (SupportedLanguages.Count == 0)
                        throw new InvalidOperationException("There are no supported languages");
                    _defaultCulture = GetCulture(_supportedLanguages[SupportedLanguages[0]]);
                }
                return _defaultCulture;
            }
        }

        Dictionary<string, CultureInfo> _supportedCultures = null;

        /// <summary>
        /// Keyed by abbreviation and built on the first read from every listed language.
        /// </summary>
        public Dictionary<string, CultureInfo> SupportedCultures
        {
            get
            {
                if (_supportedCultures == null)
                {
                    _supportedCultures = new Dictionary<string, CultureInfo>();

                    foreach (string language in _supportedLanguages.Values)
                    {
                        _supportedCultures.Add(language, CreateSpecificCulture(language));
                    }
                }
                return _supportedCultures;
            }
        }

        protected CultureInfo CreateSpecificCulture(string languageCode)
        {
            // Single demands exactly one listed language with this code. CreateSpecificCulture
            // then turns a neutral code into a specific culture, so "en" gives en-US.
            CultureInfo result = CultureInfo.CreateSpecificCulture(_supportedLanguages.Single(l => l.Value == languageCode).Value);
            return result;
        }

        /// <summary>
        /// Throws KeyNotFoundException for a code that is not listed.
        /// </summary>
        public CultureInfo GetCulture(string languageAbreviation)
        {
            return SupportedCultures[languageAbreviation];
        }


        /// <summary>
        /// The first call for a language builds its dictionary through LoadResources and caches it
        /// under a prefixed key. Later calls return the cached dictionary.
        /// </summary>
        public Dictionary<string, object> GetResource(string language)
        {
            string assemblyKey = "ResourceManager.resources " + language;
            if (!resourcesForLanguages.ContainsKey(assemblyKey))
            {
                _resources = new Dictionary<string, object>();
                List<string> filePathsList = new List<string>();

                LoadResources(_resources, language, filePathsList);

                resourcesForLanguages.Add(assemblyKey, _resources);
            }
            else
                _resources = resourcesForLanguages[assemblyKey];

            return _resources;
        }

        private void LoadResources(Dictionary<string, object> resources, string language, List<string> filePathsList)
        {
            // Later loads overwrite earlier keys, so the order sets precedence: the exact code,
            // then its two-letter language, then the exact code again. For "en-GB" this loads
            // en-GB, en, en-GB, and a key present in both files ends with the en-GB text. For "en"
            // it loads en twice and skips the third load.
            LoadResource(resources, language, filePathsList);

            // With an empty language only the first load runs.
            if (!string.IsNullOrEmpty(language))
            {
                string highLocaleName;
                try
                {
                    highLocaleName = CultureInfo.CreateSpecificCulture(language).TwoLetterISOLanguageName;
                }
                catch
                {
                    // A name that is not a valid culture is used as it is.
                    highLocaleName = language;
                }
                LoadResource(resources, highLocaleName, filePathsList);

                if (highLocaleName.ToLower() != language.ToLower())
                    LoadResource(resources, language, filePathsList);
            }
        }

        private void LoadResource(Dictionary<string, object> target, string language, List<string> filePathsList)
        {
            string fileName = "Strings.xml";
            if (string.IsNullOrEmpty(fileName))
                fileName = "Resources.xml";

            // new resources
            LoadResourceFile(target, language, fileName, filePathsList);

            // Walks the recorded paths newest first and stops at the first one that exists as a
            // file. Any other path is replaced by its nearest existing parent folder, or removed
            // when there is none or that folder is already in the list.
            for (int i = filePathsList.Count - 1; i >= 0; i--)
            {
                if (File.Exists(filePathsList[i]))
                    break;

                // Past the drive root there is no parent, and the path is dropped.
                DirectoryInfo parentInfo = Directory.GetParent(filePathsList[i]);
                while (parentInfo != null && !parentInfo.Exists)
                {
                    parentInfo = Directory.GetParent(parentInfo.FullName);
                }

                if (parentInfo != null && !filePathsList.Contains(parentInfo.FullName))
                    filePathsList[i] = parentInfo.FullName;
                else
                    filePathsList.RemoveAt(i);
            }
        }

        /// <summary>
        /// Records the resource name, then copies each non-comment child of the root resources
        /// element into target under its name attribute; a later duplicate name overwrites the
        /// earlier one.
        /// </summary>
        private static void LoadResourceFile(Dictionary<string, object> target, string language, string fileName, List<string> filePathsList)
        {
            // For example, "en" gives "Velrevio.Common.Localization.Languages.en.Strings.xml".
            string pathStr = LanguagesFolder + language + "." + fileName;
            filePathsList.Add(pathStr);

            XmlDocument document = new XmlDocument();

            // Any failure opening or parsing the resource is written to the console and the file
            // is skipped. target is left as it was, so lookups fall back to their keys.
            try
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                Stream stream = assembly.GetManifestResourceStream(pathStr);
                document.Load(stream);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                return;
            }

            foreach (XmlNode node in document.SelectSingleNode("resources").ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Comment)
                {
                    target[node.Attributes["name"].Value] = node.InnerText;
                }
            }
        }
    }
}
