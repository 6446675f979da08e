using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ZenbeFen.Components.CIPBasedAdapter.Ports;
using CoDIA.Extension.Services.Fdt.Device.DataTypes.Device;
using CoDIA.Extension.Support.Device.DataTypes;
using CoDIA.Frameworks.DeviceApplicationModules.Factories;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.TypeManagement;
using CoDIA.Services.Application.Communication.ScanningService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using CoDIA.Services.Extension.Fdt.Application.Communication.FdtCommunicationTranslationService;
using ZenbeFen.Components.CIPBasedAdapter.XMLObjects;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.Factories;
using CoDIA.Extension.Infrastructure.Frameworks.DeviceApplicationModules.Kernel;
using CoDIA.Support.CodingStandards;

namespace ZenbeFen.Components.CIPBasedAdapter
{
    /// <summary>
    /// Builds the list of required bus protocols from a device attribute table, one entry per
    /// protocol name, each with its category and base category identifiers.
    /// </summary>
    public class ReadRequiredProtocols
    {

        /// <summary>
        /// Gets the required protocols.
        /// </summary>
        /// <param name="deviceAttributes">The device attributes.</param>
        /// <returns>A list of required protocols and their communication categories</returns>
        public static List<BusCategory> GetRequiredProtocols(Hashtable deviceAttributes)
        {
            // Use a dictionary to create the list of required protocols.
            Dictionary<string, BusCategory> protocolList = new Dictionary<string, BusCategory>();

            // Parse the protocol categories.
            foreach (DictionaryEntry deviceAttribute in deviceAttributes)
            {
                // Every key in the table is cast to string, so a non-string key throws
                // InvalidCastException here instead of being skipped.
                string deviceAttributeKey = (string)deviceAttribute.Key;

                // Example DeviceAttributeKey: "DeviceInformation.RequiredProtocol.MyBusProtocol.Id"
                // Result: "DeviceInformation.RequiredProtocol." and ".Id"
                Match match = Regex.Match(
                    deviceAttributeKey,
                    "^" + DeviceInformation.RequiredProtocol.Replace(".", "\\.") + "(?<ProtocolName>.+)" +
                    "(?<ProtocolAttribute>(" + DeviceInformation.RequiredProtocolId.Replace(".", "\\.") + "|" +
                    DeviceInformation.RequiredProtocolBaseId.Replace(".", "\\.") + "))$");

                // Keys outside the "DeviceInformation.RequiredProtocol." prefix or not ending in
                // ".Id" or ".BaseId" are ignored without error.
                if (match.Success == true)
                {
                    Guid valueAsGuid = Guid.Empty;
                    string protocolName = match.Groups["ProtocolName"].Value;
                    string protocolAttribute = match.Groups["ProtocolAttribute"].Value;
                    // Only used in the error message, e.g.
                    // "DeviceInformation.RequiredProtocol.[ProtocolName].Id="Guid"".
                    string format = "DeviceInformation.RequiredProtocol.[ProtocolName]" + protocolAttribute + "=\"Guid\"";

                    try
                    {
                        // A null value throws on ToString and is reported through the same
                        // invalid-value path as a malformed GUID.
                        valueAsGuid = new Guid(deviceAttribute.Value.ToString());
                    }
                    catch (Exception)
                    {
                        // Raise Exception if the value of the bus address attribute specified by the key 
                        //  is not specified in the right format (e.g. string instead of  guid).
                        RaiseInvalidAttributeValueException(deviceAttributeKey, format, null);
                    }

                    // Raise Exception In case the specified protocol name attribute is an empty string.
                    if (protocolName == string.Empty)
                    {
                        // ProtocolName uses ".+", so with a full match it cannot be empty; this
                        // check only guards the dictionary key.
                        RaiseInvalidAttributeValueException(deviceAttributeKey, format, null);
                    }

                    // Add the Protocol to the list if it was not added yet.
                    if (protocolList.ContainsKey(protocolName) == false)
                    {
                        // The entry is created on the first of the ".Id" or ".BaseId" keys, so the
                        // other identifier stays Guid.Empty until its own key is seen, or for good
                        // if it is absent.
                        BusCategory busCategory = new BusCategory();
                        busCategory.Name = protocolName;
                        protocolList.Add(protocolName, busCategory);
                    }

                    // The constants are compile-time strings, which is what lets them serve as
                    // case labels; a duplicate key for the same attribute would overwrite the
                    // earlier value.
                    switch (protocolAttribute)
                    {
                        case DeviceInformation.RequiredProtocolId:
                            protocolList[protocolName].Category = valueAsGuid;
                            break;
                        case DeviceInformation.RequiredProtocolBaseId:
                            protocolList[protocolName].BaseCategory = valueAsGuid;
                            break;
                    }
                }
            }

            // Hashtable enumeration order is unspecified, so the order of the returned protocols
            // is not guaranteed.
            return protocolList.Values.ToList();

        }

        /// <summary>
        /// Raises the invalid attribute value exception.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="expectedValueFormat">The expected value format.</param>
        /// <param name="innerException">The inner exception.</param>
        private static void RaiseInvalidAttributeValueException(string attribute, string expectedValueFormat, Exception innerException)
        {
            // Reports the failure through DbC.Fail so the caller gets a contract failure naming
            // the key and the expected format.
            DbC.Fail(null, "Device Information was not specified correctly. The processing of Device Information attribute \"" + attribute + "\" failed with error message: Attribute value is invalid. Please define the value in \"" + 
                expectedValueFormat + "\" format.", innerException);
        }

        public struct DeviceInformation
        {
            public const char ValueSeparator = ',';

            public const string DeviceInformationPrefix = "DeviceInformation.";

            public const string DeviceTypeInformation = DeviceInformationPrefix + "DeviceTypeInformation";

            /// <summary>
            /// The trailing dot matters: the regex puts the protocol name straight after this
            /// prefix, so "DeviceInformation.RequiredProtocol.MyBus.Id" yields "MyBus".
            /// </summary>
            public const string RequiredProtocol = DeviceInformationPrefix + "RequiredProtocol.";

            /// <summary>
            /// The leading dot separates the protocol name from the attribute, so a name ending in
            /// ".Id" is split on the last match.
            /// </summary>
            public const string RequiredProtocolId = ".Id";

            public const string RequiredProtocolBaseId = ".BaseId";
        }
    }
}
