using System;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using System.Text;
using CoDIA.Services.Extension.Fdt.Implementation.Data.Extention.Application.Communication;
using System.Text.RegularExpressions;
using ZenbeFen.Components.CIPBasedAdapter.XMLObjects;

namespace ZenbeFen.Components.CIPBasedAdapter
{
	class XMLParser
	{
		/// <summary>
		/// Default namespace for outgoing messages is the communication schema.
		/// </summary>
		public static string Serialize(FDT message)
		{
			return Serialize(message, "x-schema:FDTCIPCommunicationSchema.xml");
		}

		/// <summary>
		/// Serializes the specified message.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public static string Serialize(FDT message, string xmlns)
		{
			string xml; // return value
			MemoryStream memoryStream = new MemoryStream();
			XmlSerializer xmlSerializer = new XmlSerializer(message.GetType(), xmlns);
			xmlSerializer.Serialize(memoryStream, message);

			xml = StreamToString(memoryStream);
			// Removes the xsi and xsd declarations XmlSerializer adds to the root, so they do not
			// appear in the message.
			xml = xml.Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", "");
			// Exact text match: only a data exchange request with service code 14 loses its
			// redundant default namespace declaration.
			xml = xml.Replace("<DataExchangeRequest cip:serviceCode=\"14\" xmlns=\"x-schema:FDTCIPCommunicationSchema.xml\">", "<DataExchangeRequest cip:serviceCode=\"14\">");
            return xml;
		}

		/// <summary>
		/// Deserializes the specified message into an FDT Object.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <returns></returns>
		public static FDT Deserialize(string message)
		{
			FDT fdt;
			XmlSerializer xmlSerializer;

			// The serializer is built with the namespace found on the incoming root, so messages
			// in another default namespace still deserialize.
			string xmlns = GetNamespace("FDT", message);
			xmlSerializer = new XmlSerializer(typeof(ZenbeFen.Components.CIPBasedAdapter.XMLObjects.FDT), xmlns);
			XmlReaderSettings settings = new XmlReaderSettings();
			// DTDs are refused and no resolver is set, so the message cannot pull in external
			// entities.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			using (XmlReader reader = XmlReader.Create(StringToStream(message), settings))
			{
				// Yields null if the root cannot be cast to FDT.
				fdt = xmlSerializer.Deserialize(reader) as ZenbeFen.Components.CIPBasedAdapter.XMLObjects.FDT;
			}
			return fdt;
		}

		#region some Help methods
		/// <summary>
		/// Gets the namespace of the spedified element (must be the root element)
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		private static string GetNamespace(string element, string xmlDoc)
		{
			// Empty is returned when the element tag or its xmlns attribute is not found.
			string ns = String.Empty;
			// get the startTag of the element
			Regex regEx = new Regex("<"+element+"\\s+(.*?)>", RegexOptions.Singleline);
			Match match = regEx.Match(xmlDoc);
			if (match.Success)
			{
				string startTag = match.Groups[1].Value;
				// Prefixed declarations such as xmlns:fdt do not match because the pattern needs
				// "=" right after "xmlns".
				regEx = new Regex("xmlns\\s*=\\s*(\\\"|\\')(.*?)(\\\"|\\')");
				match = regEx.Match(startTag);
				if (match.Success)
				{
					ns = match.Groups[2].Value;
				}
			}
			return ns;
		}

		/// <summary>
		/// Streams to string.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <returns></returns>
		private static string StreamToString(Stream stream)
		{
			// Rewinds the stream, since the serializer leaves the position at the end.
			stream.Position = 0;
			using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Strings to stream.
		/// </summary>
		/// <param name="src">The SRC.</param>
		/// <returns></returns>
		private static Stream StringToStream(string src)
		{
			byte[] byteArray = Encoding.UTF8.GetBytes(src);
			return new MemoryStream(byteArray);
		}
		#endregion
	}
}
