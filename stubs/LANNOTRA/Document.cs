// Replacement of the maker's library LANNOTRA: the program's settings, module data, interface
// language tables and logs, all plain text files under the program's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LANNOTRA
{
    /// <summary>An .ini file read into its sections, in file order; a key may repeat.</summary>
    public class IniFile
    {
        public List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections = new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        public static IniFile Load(string path)
        {
            IniFile ini = new IniFile();
            if (!File.Exists(path))
                return ini;
            List<KeyValuePair<string, string>> current = ini.Section(string.Empty, true);
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = ini.Section(line.Substring(1, line.Length - 2), true);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0)
                    current.Add(new KeyValuePair<string, string>(line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim()));
            }
            return ini;
        }

        public List<KeyValuePair<string, string>> Section(string name, bool create)
        {
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in sections)
            {
                if (s.Key == name)
                    return s.Value;
            }
            if (!create)
                return null;
            List<KeyValuePair<string, string>> keys = new List<KeyValuePair<string, string>>();
            sections.Add(new KeyValuePair<string, List<KeyValuePair<string, string>>>(name, keys));
            return keys;
        }

        public string Get(string section, string key)
        {
            List<KeyValuePair<string, string>> keys = Section(section, false);
            if (keys != null)
            {
                foreach (KeyValuePair<string, string> k in keys)
                {
                    if (k.Key == key)
                        return k.Value;
                }
            }
            return null;
        }

        public void Set(string section, string key, string value)
        {
            List<KeyValuePair<string, string>> keys = Section(section, true);
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].Key == key)
                {
                    keys[i] = new KeyValuePair<string, string>(key, value);
                    return;
                }
            }
            keys.Add(new KeyValuePair<string, string>(key, value));
        }

        public void Save(string path)
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in sections)
            {
                if (s.Key != string.Empty)
                    sb.AppendLine("[" + s.Key + "]");
                foreach (KeyValuePair<string, string> k in s.Value)
                    sb.AppendLine(k.Key + "=" + k.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, sb.ToString(), Encoding.UTF8);
        }
    }

    public class Document
    {
        private static readonly object settingsLock = new object();
        private static IniFile settings;
        private static IniFile moduleData;

        public static List<string> langList = new List<string>();
        public static string usingLang = GetSetting("Program", "Language") ?? "English";
        public static string autoConfigPath = GetSetting("Program", "AutoConfigPath") ?? Path.Combine(FileUtil.GetAppPath(), "auto_config");

        #region settings
        private static string SettingsFile
        {
            get { return Path.Combine(FileUtil.GetAppPath(), "DCON_Utility.ini"); }
        }

        public static string GetSetting(string section, string key)
        {
            lock (settingsLock)
            {
                if (settings == null)
                    settings = IniFile.Load(SettingsFile);
                return settings.Get(section, key);
            }
        }

        public static void SetSetting(string section, string key, string value)
        {
            lock (settingsLock)
            {
                if (settings == null)
                    settings = IniFile.Load(SettingsFile);
                settings.Set(section, key, value);
                settings.Save(SettingsFile);
            }
        }

        public static void SetAutoConfigPath(string path)
        {
            autoConfigPath = path;
            SetSetting("Program", "AutoConfigPath", path);
        }

        /// <summary>Reads the tool's own flags: whether its English table is stored already.</summary>
        public static void LoadToolINI(ref CIO io)
        {
            io.LangSaved = GetSetting("Tools", io.module.ID + ".LangSaved") == "1"
                && File.Exists(LanguageFile("English", io.module.ID));
        }
        #endregion

        #region module data
        /// <summary>The module data ID of an ID or alias ("7017Z/10Ch" is looked up as "7017Z"), or null.</summary>
        public static string FindModuleID(string name)
        {
            if (moduleData == null)
                moduleData = IniFile.Load(Path.Combine(Path.Combine(FileUtil.GetAppPath(), "system"), "modules.ini"));
            if (name == null)
                return null;
            name = name.Split('/')[0].Trim();
            foreach (KeyValuePair<string, List<KeyValuePair<string, string>>> s in moduleData.sections)
            {
                if (s.Key != string.Empty && (s.Key == name || Value(s.Value, "Alias") == name))
                    return s.Key;
            }
            return null;
        }

        public static List<KeyValuePair<string, string>> FindModule(string name)
        {
            string id = FindModuleID(name);
            return id == null ? null : moduleData.Section(id, false);
        }

        public static List<KeyValuePair<string, List<KeyValuePair<string, string>>>> AllModules()
        {
            FindModuleID(null);
            return moduleData.sections;
        }

        public static string Value(List<KeyValuePair<string, string>> entry, string key)
        {
            foreach (KeyValuePair<string, string> k in entry)
            {
                if (k.Key == key)
                    return k.Value;
            }
            return string.Empty;
        }

        /// <summary>Fills io's module information from the module data; false when the module is not in it.</summary>
        public static bool LoadModuleINI(string name, ref CIO io)
        {
            string id = FindModuleID(name);
            if (id == null)
            {
                if (io.module.Aliases == string.Empty)
                    io.module.Aliases = io.module.ID;
                io.supportStatus = false;
                return false;
            }
            List<KeyValuePair<string, string>> entry = moduleData.Section(id, false);
            if (io.module.ID.Split('/')[0] != id)
                io.module.ID = id;
            io.module.Aliases = Value(entry, "Alias");
            io.module.moduleDLL = Value(entry, "DLL");
            io.module.ioDescr = Value(entry, "Descr");
            if (Value(entry, "Type") != string.Empty)
                io.module.moduleType = Convert.ToInt32(Value(entry, "Type"));
            string flags = "," + Value(entry, "Flags") + ",";
            io.module.remote8K |= flags.Contains(",remote8K,");
            io.module.ru87K |= flags.Contains(",ru87K,");
            io.module.dconMCU |= flags.Contains(",dconMCU,");
            io.module.subCOMFlag |= flags.Contains(",subCOM,");
            if (Value(entry, "SlotCount") != string.Empty)
                io.module.slotCount = Convert.ToInt16(Value(entry, "SlotCount"));
            io.supportStatus = true;
            return true;
        }
        #endregion

        #region interface language
        private static string LanguageFile(string language, string toolID)
        {
            return Path.Combine(Path.Combine(Path.Combine(FileUtil.GetAppPath(), "language"), language), toolID + ".ini");
        }

        public static void AddUITextToIO(string name, string text, CIO io)
        {
            io.uiName.Add(name);
            io.uiValue.Add(text);
        }

        /// <summary>Stores the tool's table for a language, once: LangSaved remembers it.</summary>
        public static void SaveUILanguage(CIO io, string language, List<string> names, List<string> values, bool overwrite)
        {
            string file = LanguageFile(language, io.module.ID);
            if (!File.Exists(file) || overwrite)
            {
                IniFile table = new IniFile();
                for (int i = 0; i < names.Count && i < values.Count; i++)
                    table.Set(string.Empty, names[i], values[i]);
                table.Save(file);
            }
            SetSetting("Tools", io.module.ID + ".LangSaved", io.LangSaved ? "1" : "0");
        }

        /// <summary>
        /// Sets uiName to the tool's English texts and uiValue to the same texts in the language in
        /// use (English where that has none), in the table's order.
        /// </summary>
        public static void LoadUIText(ref CIO io)
        {
            List<KeyValuePair<string, string>> english = IniFile.Load(LanguageFile("English", io.module.ID)).Section(string.Empty, false);
            if (english == null || english.Count == 0)
                return;
            IniFile used = IniFile.Load(LanguageFile(usingLang, io.module.ID));
            io.uiName.Clear();
            io.uiValue.Clear();
            foreach (KeyValuePair<string, string> k in english)
            {
                io.uiName.Add(k.Value);
                io.uiValue.Add(used.Get(string.Empty, k.Key) ?? k.Value);
            }
        }

        public static void LoadLangList()
        {
            langList.Clear();
            langList.Add("English");
            string dir = Path.Combine(FileUtil.GetAppPath(), "language");
            if (Directory.Exists(dir))
            {
                List<string> others = new List<string>();
                foreach (string d in Directory.GetDirectories(dir))
                {
                    if (Path.GetFileName(d) != "English")
                        others.Add(Path.GetFileName(d));
                }
                others.Sort();
                langList.AddRange(others);
            }
        }

        public static void ChangeLanguage(string language)
        {
            usingLang = language;
            SetSetting("Program", "Language", language);
        }
        #endregion

        /// <summary>Appends a time-stamped line to logger_report\&lt;category&gt;.log.</summary>
        public static void TLog(string category, string text)
        {
            string dir = Path.Combine(FileUtil.GetAppPath(), "logger_report");
            Directory.CreateDirectory(dir);
            lock (settingsLock)
            {
                File.AppendAllText(Path.Combine(dir, category + ".log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine, Encoding.UTF8);
            }
        }
    }
}
