// Stand-in for the CoDIA framework: CoDIA.BasicDataTypes (members the parts call).
using System;
using System.Globalization;

namespace CoDIA.BasicDataTypes
{
    /// <summary>
    /// A user text: the default text, formatted with its arguments when there are any (no
    /// resource files are read).
    /// </summary>
    [Serializable]
    public class LocalizedStringValue
    {
        private readonly string _defaultText;
        private readonly object[] _arguments;

        public LocalizedStringValue(string resourceSet, string key, string guid, string defaultText, string description, params object[] arguments)
        {
            _defaultText = defaultText;
            _arguments = arguments;
        }

        /// <summary>
        /// The unformatted default text.
        /// </summary>
        public string DefaultText
        {
            get { return _defaultText; }
        }

        /// <summary>
        /// The default text formatted with the arguments (invariant culture); the unformatted text
        /// when there are no arguments or the text is no valid format.
        /// </summary>
        public string Text
        {
            get
            {
                if (_defaultText == null)
                {
                    return string.Empty;
                }
                if (_arguments == null || _arguments.Length == 0)
                {
                    return _defaultText;
                }
                try
                {
                    return string.Format(CultureInfo.InvariantCulture, _defaultText, _arguments);
                }
                catch (FormatException)
                {
                    return _defaultText;
                }
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
