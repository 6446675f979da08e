// Stand-in for the CoDIA framework: CoDIA.Services.Extension.Fdt.Application.DataAccess.FdtChannelParameterService (members the parts call).
using System;

namespace CoDIA.Services.Extension.Fdt.Application.DataAccess.FdtChannelParameterService
{
    /// <summary>
    /// Parameter of an FDT GetChannelParameters request. The request names only the channel, which
    /// is passed beside it, so it carries no data.
    /// </summary>
    [Serializable]
    public class GetRequestParameter
    {
        public GetRequestParameter()
        {
        }
    }

    /// <summary>
    /// Answer of an FDT GetChannelParameters request: the channel parameter document as XML text.
    /// </summary>
    [Serializable]
    public class GetResponseParameter
    {
        private readonly string _xmlDocument;

        public GetResponseParameter(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        /// <summary>
        /// The channel parameter document; empty when the request failed.
        /// </summary>
        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }

    /// <summary>
    /// Parameter of an FDT SetChannelParameters request: the channel parameter document as XML text.
    /// </summary>
    [Serializable]
    public class SetRequestParameter
    {
        private readonly string _xmlDocument;

        public SetRequestParameter(string xmlDocument)
        {
            _xmlDocument = xmlDocument;
        }

        public string XmlDocument
        {
            get { return _xmlDocument; }
        }
    }
}
