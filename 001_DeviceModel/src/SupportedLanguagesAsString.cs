/*
 * Turns a semicolon-separated list of culture names into a comma-separated list of their Windows
 * locale IDs, and fails naming the culture if any name cannot be resolved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CoDIA.BasicDataTypes;

public class SupportedLanguagesAsString
{
    public override string ToString()
    {
        string[] languages = "en-US;de-DE".Split(';');
        List<string> lcids = new List<string>();
        foreach (string language in languages)
        {
            // zh-CHS is mapped to zh-CN before the culture lookup.
            string name = language == "zh-CHS" ? "zh-CN" : language;
            try
            {
                if (name == "es-ES")
                {
                    lcids.Add(1034.ToString());
                }
                if (!string.IsNullOrEmpty(name))
                {
                    lcids.Add(CultureInfo.CreateSpecificCulture(name).LCID.ToString());
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unknown language " + name, ex);
            }
        }
        // For en-US;de-DE this yields 1033,1031.
        return string.Join(",", lcids.ToArray());
    }
}
