/*
 * Tests that start a frame from an edited copy of the shipped settings, run frame commands, and
 * check the printed text. Each test instance gets its own temporary directory from a field
 * initializer. Dispose stops the frame if Start ran, then deletes the directory and everything in
 * it. Start writes the edited settings into that directory and keeps the frame in _frame. Run
 * returns only what its own commands printed, by slicing the shared output from the length it had
 * before. WriteFile places XML documents for the set commands in the same directory so their paths
 * can be passed as command arguments.
 */
using System;
using System.IO;
using System.Linq;
using FdtFrame;
using Xunit;
using ZenbeFen.Components.CoDIAbased.FDTParameterAdapter;

namespace Dtm.Tests
{
    /// <summary>
    /// The FDT parameter adapter's bus parameters and their mirrors, its data services, the DTM
    /// information and the FDT parameter requests, through the frame's commands.
    /// </summary>
    public class ParameterTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for every test, so every test gets a separate
        /// directory.
        /// </summary>
        private readonly string _directory = Directory.CreateTempSubdirectory("dtm-parameter-tests").FullName;
        private readonly StringWriter _output = new StringWriter();
        private Frame _frame;

        public void Dispose()
        {
            // _frame stays null when a test never called Start.
            if (_frame != null)
            {
                _frame.Stop();
            }
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Starts the frame with the shipped settings, each "name=" line replaced by one of the given
        /// "name=value" settings ("name=" alone drops it).
        /// </summary>
        private Frame Start(params string[] settings)
        {
            string[] lines = File.ReadAllLines(Frame.DefaultSettingsFile);
            foreach (string setting in settings)
            {
                // The name keeps its '=', so "Tag=" does not match a line such as "TagX=". For
                // example, "BusAddress=Fieldbus" gives the name "BusAddress=". Matching lines
                // become "BusAddress=Fieldbus", while "BusAddress=" on its own equals the name and
                // empties the line.
                string name = setting.Substring(0, setting.IndexOf('=') + 1);
                // Every matching line is replaced, not only the first. A setting whose name
                // appears in no line adds nothing to the file.
                lines = lines.Select(l => l.StartsWith(name, StringComparison.Ordinal) ? (setting == name ? string.Empty : setting) : l).ToArray();
            }
            string file = Path.Combine(_directory, "DtmSettings.ini");
            File.WriteAllLines(file, lines);
            // Start does not report a failed module initialisation by throwing. Such failures
            // appear only in _output.
            _frame = Frame.Start(file, Path.Combine(AppContext.BaseDirectory, "devices.txt"), _output);
            return _frame;
        }

        /// <summary>
        /// Runs the commands and returns what they printed.
        /// </summary>
        private string Run(params string[] commands)
        {
            // The current length marks where this call's output begins, which excludes startup
            // messages and the output of earlier Run calls.
            int start = _output.ToString().Length;
            foreach (string command in commands)
            {
                _frame.Execute(command);
            }
            return _output.ToString().Substring(start);
        }

        private string WriteFile(string name, string content)
        {
            string file = Path.Combine(_directory, name);
            File.WriteAllText(file, content);
            return file;
        }

        /// <summary>
        /// A bus information document whose node identifier differs from the default CIP path, used
        /// to see setbusinfo take effect.
        /// </summary>
        private const string BusInformation20 = "<BusInformation><UserDefinedBus xmlns:cip=\"x-schema:DTMCIPDataTypeSchema.xml\" xmlns:cippar=\"x-schema:FDTCIPDTMParameterSchema.xml\"><cippar:CIPNode><cip:CIPNodeID><cip:ExtendedIdentifier extendedIdentifier=\"192.168.0.20\"/></cip:CIPNodeID></cippar:CIPNode></UserDefinedBus></BusInformation>";

        #region bus parameters and device data

        [Fact]
        public void StartWithCipServesTheBusParameters()
        {
            Start();
            string output = Run("busparameters");
            // With the shipped settings the CIP path and serial number come out as their defaults.
            Assert.Contains("bus parameters: Success", output);
            Assert.Contains("BusParameters.Tag = \"tag\"", output);
            Assert.Contains("BusParameters.CIPPath = 192.168.1.10", output);
            Assert.Contains("BusParameters.SerialNumber = \"00000000\"", output);
        }

        [Theory]
        [InlineData("BusAddress=", "unset ModuleConfig: BusAddress")]
        [InlineData("BusAddress=Fieldbus", "unknown value for ModuleConfig BusAddress := Fieldbus")]
        [InlineData("DtmKind=Other", "unknown value for ModuleConfig DtmKind := Other")]
        public void StartFailsOnUnsetOrUnknownBusAddressOrDtmKind(string setting, string message)
        {
            // Start is the command here, and its failure is only printed, so the test reads the
            // whole _output rather than calling Run.
            Start(setting);
            string output = _output.ToString();
            Assert.Contains("error: t_FdtParameterAdapter/FDTParameterAdapter Initialize: ContractViolationException: Contract failed: " + message, output);
            Assert.Contains("module t_FdtParameterAdapter NOT initialised: FDTParameterAdapter", output);
        }

        [Fact]
        public void DeviceModelMirrorsTheTag()
        {
            Start();
            // Tag is written through the bus parameters and read back through devicetag, which
            // shows the device model mirroring it.
            string output = Run("setbusparameter Tag TT-NEW", "devicetag");
            Assert.Contains("Parameters.DeviceTag = \"TT-NEW\"", output);
        }

        [Fact]
        public void CipAdapterMirrorsCipPathAndSerialNumber()
        {
            Start();
            string output = Run("setbusparameter CIPPath 192.168.1.77", "setbusparameter SerialNumber 12345678", "cipaddress");
            Assert.Contains("write BusParameters.CIPPath: Success", output);
            Assert.Contains("CIPAddress.CIPPath = 192.168.1.77", output);
            Assert.Contains("CIPAddress.SerialNumber = \"12345678\"", output);
        }

        [Fact]
        public void ReleasePortsReleasesTheDeviceModelsDataServices()
        {
            Start();
            // The adapter module's main port is cast to the adapter so the test can observe
            // HasConnection directly.
            FDTParameterAdapter adapter = (FDTParameterAdapter)_frame.Builder[Frame.ParameterAdapterModule].MainPort;
            // With the shipped settings the data connection is already open right after Start.
            Assert.True(adapter.HasConnection);
            string output = Run("releaseports");
            Assert.Contains("release dynamic services of t_FdtParameterAdapter/FDTParameterAdapter", output);
            Assert.Contains("release ports: Success", output);
            Assert.False(adapter.HasConnection);
        }

        [Fact]
        public void DataServicesOpenedOnDemandAreReleasedAfterTheIdleCountdown()
        {
            // In ondemand mode the data services stay unbound until a command needs them, as the
            // first HasConnection check shows.
            Start("DataConnection=ondemand");
            // With AnswerAtOnce set, the test expects the whole idle countdown, 15 delay requests,
            // to finish inside the one documentation command, which releases the services again.
            _frame.Services.ApplicationServer.AnswerAtOnce = true;
            FDTParameterAdapter adapter = (FDTParameterAdapter)_frame.Builder[Frame.ParameterAdapterModule].MainPort;
            Assert.False(adapter.HasConnection);
            string output = Run("documentation");
            Assert.Contains("bind t_FdtParameterAdapter/FDTParameterAdapter (dynamic) DataAccessPort (IDataAccessServer) -> t_DeviceModel/OfflinePortNoLock", output);
            Assert.Contains("release dynamic services of t_FdtParameterAdapter/FDTParameterAdapter", output);
            Assert.Equal(15, _frame.Services.ApplicationServer.DelayRequestCount);
            Assert.False(adapter.HasConnection);
        }

        [Fact]
        public void DtmInformationStrings()
        {
            Start();
            string output = Run("dtminfo");
            // The date varies, so only its yyyy-mm-dd shape is checked.
            Assert.Matches(@"date: \d{4}-\d{2}-\d{2}", output);
            Assert.Contains("supported languages: 1033,1031", output);
            Assert.Contains("version: 1.0.2", output);
            Assert.Contains("protocol: CIP", output);
        }

        #endregion

        #region FDT parameter documents

        [Fact]
        public void BusInformationGetAndSet()
        {
            Start();
            // The first getbusinfo shows the default identity and node identifier. After
            // setbusinfo, the second shows the node from BusInformation20.
            string output = Run("getbusinfo", "setbusinfo " + WriteFile("bus.xml", BusInformation20), "getbusinfo");
            Assert.Contains("<cip:CIPDeviceIdentity vendorID=\"1234\" deviceType=\"12\" productCode=\"345\" majorRevision=\"1\" minorRevision=\"2\" serialNumber=\"00000000\" productName=\"EtherNet/IP HART Gateway\"/><cip:CIPNodeID><cip:ExtendedIdentifier extendedIdentifier=\"192.168.1.10\"/>", output);
            Assert.Contains("set bus information: Success", output);
            Assert.Contains("<cip:ExtendedIdentifier extendedIdentifier=\"192.168.0.20\"/>", output);
        }

        [Fact]
        public void BusInformationWithoutUserDefinedBusIsLoggedAndChangesNothing()
        {
            Start();
            // A default namespace on the root moves UserDefinedBus into "urn:x", so the lookup for
            // /BusInformation/UserDefinedBus fails. The following busparameters shows the CIP path
            // unchanged.
            string output = Run("setbusinfo " + WriteFile("bus.xml", BusInformation20.Replace("<BusInformation>", "<BusInformation xmlns=\"urn:x\">")), "busparameters");
            Assert.Contains("log: ERROR [CIP] Cannot get the /BusInformation/UserDefinedBus", output);
            Assert.Contains("BusParameters.CIPPath = 192.168.1.10", output);
        }

        [Fact]
        public void ProcessChannelsAndChannelParameters()
        {
            Start();
            // The document uses the basic channel parameter schema, which the adapter accepts. The
            // next test shows the CIP channel schema being refused.
            string document = "<FDT xmlns=\"x-schema:FDTBasicChannelParameterSchema.xml\" xmlns:fdt=\"x-schema:FDTDataTypesSchema.xml\"><FDTChannelType><fdt:VersionInformation name=\"v1\"/></FDTChannelType><FDTBasicChannel fdt:tag=\"FT-101\" fdt:id=\"HART_CH2\"/></FDT>";
            string output = Run("processchannels", "getchannel HART_CH2", "setchannel HART_CH2 " + WriteFile("channel.xml", document), "getchannel HART_CH2");
            Assert.Contains("process channels: Success\n(none)", output);
            // Before the set, the channel's tag is the default "tag". The printed element has "
            // />", unlike the input document, so the output is a re-serialised form.
            Assert.Contains("<FDTBasicChannel fdt:tag=\"tag\" fdt:id=\"HART_CH2\" />", output);
            Assert.Contains("set channel parameters: Success", output);
            Assert.Contains("<FDTBasicChannel fdt:tag=\"FT-101\" fdt:id=\"HART_CH2\" />", output);
        }

        [Fact]
        public void ChannelParametersOfAnotherSchemaAreRefused()
        {
            Start();
            string output = Run("setchannel HART_CH2 " + WriteFile("channel.xml", "<FDT xmlns=\"x-schema:FDTCIPChannelParameterSchema.xml\"/>"));
            Assert.Contains("set channel parameters: InvalidParameterException: ChannelParameterService not implemented for CIP", output);
        }

        [Fact]
        public void ChannelParametersOfAMissingChannelAreRefused()
        {
            Start();
            string output = Run("getchannel HART_CH9");
            // HART_CH9 is not a channel of this DTM, so the request fails instead of printing an
            // empty document.
            Assert.Contains("channel parameters: InvalidParameterException: dtmChannel is not defined", output);
        }

        [Fact]
        public void DocumentationKeepsTheReadableParameters()
        {
            Start();
            // An unknown path among the requested ones is dropped from the documentation, and the
            // command still succeeds.
            string output = Run("setbusparameter Tag TT-NEW", "documentation Parameters.DeviceTag Parameters.Missing");
            Assert.Contains("documentation: Success", output);
            Assert.Contains("<Parameter label=\"Parameters.DeviceTag\" path=\"Parameters.DeviceTag\" value=\"TT-NEW\"/>", output);
            Assert.DoesNotContain("path=\"Parameters.Missing\"", output);
        }

        #endregion
    }
}
