// Stand-in for the framework's module configuration reader: reads the DTM's module settings
// (ModuleConfig) from the plain settings file that ships with the main code (DtmSettings.ini).
using System;
using System.Collections.Generic;
using System.IO;

namespace FdtFrame
{
    /// <summary>
    /// The settings file: one section per module type ("[t_DeviceModel]"), "name=value" lines,
    /// comments starting with ';' or '#'. Values are kept as text, as ModuleConfig holds them.
    /// </summary>
    public class DtmSettings
    {
        private readonly Dictionary<string, List<KeyValuePair<string, string>>> _sections =
            new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.Ordinal);

        public static DtmSettings Load(string path)
        {
            DtmSettings settings = new DtmSettings();
            List<KeyValuePair<string, string>> section = null;
            int lineNumber = 0;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                lineNumber++;
                string line = rawLine.Trim();
                if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                {
                    continue;
                }
                if (line[0] == '[' && line[line.Length - 1] == ']')
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!settings._sections.TryGetValue(name, out section))
                    {
                        section = new List<KeyValuePair<string, string>>();
                        settings._sections.Add(name, section);
                    }
                    continue;
                }
                int equals = line.IndexOf('=');
                if (equals <= 0 || section == null)
                {
                    throw new FormatException(string.Format("{0}:{1}: expected [section] or name=value", path, lineNumber));
                }
                section.Add(new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
            }
            return settings;
        }

        /// <summary>
        /// The settings of one module type (empty when the file has no such section).
        /// </summary>
        public IList<KeyValuePair<string, string>> Section(string moduleType)
        {
            List<KeyValuePair<string, string>> section;
            return _sections.TryGetValue(moduleType, out section) ? section : new List<KeyValuePair<string, string>>();
        }

        /// <summary>
        /// One value of a module type's section, or null.
        /// </summary>
        public string Get(string moduleType, string name)
        {
            foreach (KeyValuePair<string, string> entry in Section(moduleType))
            {
                if (entry.Key == name)
                {
                    return entry.Value;
                }
            }
            return null;
        }
    }
}
