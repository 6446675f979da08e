// Stand-in for the CoDIA framework: CoDIA.Infrastructure.Localization (members the parts call).
using System;
using System.Collections.Generic;

namespace CoDIA.Infrastructure.Localization
{
    /// <summary>
    /// Source of user texts by resource set and key.
    /// </summary>
    public interface IResourceManager
    {
        /// <summary>
        /// The text of the key, or null when there is none.
        /// </summary>
        string GetString(string resourceSet, string key);
    }

    /// <summary>
    /// In-memory resource manager (no resource files); empty unless texts are added.
    /// </summary>
    public class DefaultResourceManager : IResourceManager
    {
        private readonly Dictionary<string, string> _texts = new Dictionary<string, string>();

        public void Add(string resourceSet, string key, string text)
        {
            _texts[resourceSet + "|" + key] = text;
        }

        public string GetString(string resourceSet, string key)
        {
            string text;
            return _texts.TryGetValue(resourceSet + "|" + key, out text) ? text : null;
        }
    }
}
