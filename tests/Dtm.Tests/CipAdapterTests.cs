/*
 * Starts a Frame for each test and drives it with text commands, checking what the frame prints
 * for CIP traffic. The traffic covers a CIP device application going over the parent channel to
 * the simulated gateway, and a child CIP DTM sending FDT XML. xUnit builds a new instance of the
 * class for every test, so each test gets a fresh frame and output writer, and Dispose stops that
 * frame afterwards. Run returns only the text one command added and removes carriage returns, so
 * expected strings can use plain \n. Tests that call the child DTM directly read the writer
 * themselves.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using CoDIA.Extension.Frameworks.DeviceApplicationModules.BaseModules;
using CoDIA.Extension.Services.Implementation.Application.Communication.TransactionManagementService.CIP;
using CoDIA.Frameworks.BasicDataObjects;
using FdtFrame;
using Xunit;

namespace Dtm.Tests
{
    /// <summary>
    /// Part 002 through the frame: a CIP device application's requests over the parent channel to the
    /// simulated gateway (C1–C3), and a child CIP DTM's FDT XML through FDT2CIPPort (C4).
    /// </summary>
    public class CipAdapterTests : IDisposable
    {
        /// <summary>
        /// Every line the frame prints collects here. Run and the direct child tests cut out the
        /// part written after a remembered length.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        private readonly Frame _frame;

        public CipAdapterTests()
        {
            // The devices file is read from the test output directory, so it must be copied there
            // beside the assembly.
            _frame = Frame.Start(Frame.DefaultSettingsFile, Path.Combine(AppContext.BaseDirectory, "devices.txt"), _output);
        }

        public void Dispose()
        {
            _frame.Stop();
        }

        /// <summary>
        /// Runs the command; returns what it printed.
        /// </summary>
        private string Run(string command)
        {
            // The buffer length before the command marks where this command's output begins.
            // Earlier output is not returned.
            int start = _output.GetStringBuilder().Length;
            _frame.Execute(command);
            // Removes \r so the expected multi-line strings match on Windows line endings too.
            return _output.GetStringBuilder().ToString(start, _output.GetStringBuilder().Length - start).Replace("\r", "");
        }

        private static string CommunicationReference(string connectOutput)
        {
            // Captures the value of the first ConnectResponse's communicationReference attribute.
            // If it is missing, the assert fails with the whole output as its message.
            Match match = Regex.Match(connectOutput, "<ConnectResponse communicationReference=\"([^\"]+)\"");
            Assert.True(match.Success, connectOutput);
            return match.Groups[1].Value;
        }

        [Fact]
        public void DataExchangeOfACipApplicationGetsTheGatewaysAnswerForTheDeviceOnChannel2()
        {
            string open = Run("cip-open");
            string exchange = Run("cip-xchg 0x5E 0x35D 2 02");
            string close = Run("cip-close");

            // The application numbers its responses in sequence across the three commands:
            // register 1 and open 2 here, transaction 3, then close 4 and unregister 5.
            Assert.Contains("cip application: register response 1: Success\ncip application: open response 2: Success, handle ConnectionName=CipApplication,ClientReference=5,", open);
            Assert.Contains("productName=EtherNet/IP HART Gateway", open);
            // channel 2, success, 12 bytes: manufacturer 0x26, device type 0x06, ..., device id 0x123456 (PT-101)
            Assert.Equal("cip application: transaction response 3: Success\ncip application:   status 0x00 data 02000C260605060101080000123456\n", exchange);
            Assert.Equal("cip application: close response 4: Success\ncip application: unregister response 5: Success\n", close);
        }

        [Fact]
        public void RefusedConnectShowsTheMessageAndAnswersTheOpenWithTheError()
        {
            // the bus parameters' CIP path names a node the gateway does not own; the adapter mirrors it
            ValueObject cipPath = (ValueObject)FDTParameterStoreOf(_frame).DataObjectContainer.FindDataObject("BusParameters.CIPPath");
            // Writes the new path straight into the parameter adapter's dataset before any
            // connection is opened.
            cipPath.VariantValue = new CIPPath(new CIPNodeID(new ExtendedIdentifier("10.0.0.99")));
            // Runs between the change and cip-open, so any work the change queued is done before
            // the open is sent.
            _frame.RunUntilIdle();

            string open = Run("cip-open");

            Assert.Contains("message: Connection Failed: Unsuccessful Connection\n"
                + "cip application: open response 2: CoDIAException: The answer cannot be translated: The connect request was answered with CommunicationError Other [05]. (reported)", open);
        }

        private static DataObjectContainerDatasetBase FDTParameterStoreOf(Frame frame)
        {
            // The builder is indexed by module type. The main port's dataset is cast to the
            // container type, so a different dataset type throws InvalidCastException here.
            return (DataObjectContainerDatasetBase)frame.Builder[Frame.ParameterAdapterModule].MainPort.ModuleDataset;
        }

        [Fact]
        public void CommunicationErrorAnswerOfTheGatewayReachesTheApplication()
        {
            // no connection is open: the gateway answers the data exchange with a communication error
            string exchange = Run("cip-xchg 0x5E 0x35D 2 02");

            // With nothing open, the application-level response is still number 1 and Success. The
            // error only shows in the FDT transaction response it carries.
            Assert.Equal("cip application: transaction response 1: Success\ncip application:   FdtTransactionResponse CommunicationError Other [01]\n", exchange);
        }

        [Fact]
        public void UnparsableChildDocumentIsAnsweredWithInvalidTranslationData()
        {
            // Sends without Run, so this output keeps any \r. The asserts below only check
            // single-line fragments.
            int start = _output.GetStringBuilder().Length;
            // The string ends inside an unclosed start tag, so the document cannot be parsed.
            ChildCipDtm.Of(_frame).SendTransaction("<FDT xmlns=\"x-schema:FDTCIPCommunicationSchema.xml\"><DataExchangeRequest communicationReference=\"X\"");
            string output = _output.GetStringBuilder().ToString(start, _output.GetStringBuilder().Length - start);

            Assert.Contains("child: translation failed: InvalidTranslationDataException: Can not parse CIP Transaction Telegram.", output);
            // A failed translation sends no transaction response at all.
            Assert.DoesNotContain("transaction response", output);
        }

        [Fact]
        public void ChildCipDtmConnectsExchangesDataAndDisconnectsInFdtXml()
        {
            string connect = Run("cip-child-connect");
            // The same reference has to be passed to the later exchange and disconnect commands.
            string reference = CommunicationReference(connect);
            string exchange = Run("cip-child-xchg " + reference + " 0x5E 0x35D 2 02");
            string disconnect = Run("cip-child-disconnect " + reference);

            Assert.Contains("child: connect response (Success)", connect);
            Assert.Contains("<cip:CIPDeviceIdentity vendorID=\"1234\" deviceType=\"12\" productCode=\"345\" majorRevision=\"1\" minorRevision=\"2\" serialNumber=\"00000000\" productName=\"EtherNet/IP HART Gateway\" />", connect);
            Assert.Contains("child: transaction response (Success)", exchange);
            // Indentation and \n line breaks must match the printed XML exactly after Run's \r
            // removal.
            Assert.Contains("<DataExchangeResponse communicationReference=\"" + reference + "\">\n    <cip:ServiceResponse statusCode=\"0\" />\n"
                + "    <fdt:CommunicationData byteArray=\"02000C260605060101080000123456\" />\n  </DataExchangeResponse>", exchange);
            Assert.Contains("child: disconnect response (Success)", disconnect);
            Assert.Contains("<DisconnectResponse communicationReference=\"" + reference + "\" />", disconnect);
        }

        [Fact]
        public void ScanFindsTheGatewayWithItsCipIdentityFromTheSettings()
        {
            string scan = Run("cip-scan");

            // Only the prefix is checked, because the handle's number follows the #.
            Assert.Contains("child: scan finished ScanningHandle#", scan);
            Assert.Contains("<ScanIdentifications fdt:busCategory=\"6CD80F51-019D-4E60-AEAC-B10144943B4B\" resultState=\"final\">\n    <ScanIdentification>\n"
                + "      <IdBusProtocol p9:busProtocol=\"protocol_CIP_EthernetIP\" xmlns:p9=\"x-schema:FDTCIPIdentSchema.xml\" />\n      <cip:CIPDevice>\n"
                + "        <cip:CIPDeviceIdentity vendorID=\"1234\" deviceType=\"12\" productCode=\"345\" majorRevision=\"1\" minorRevision=\"2\" serialNumber=\"00000000\" productName=\"EtherNet/IP HART Gateway\" />", scan);
        }

        [Fact]
        public void DataExchangeOnAnAbortedConnectionGetsACommunicationError()
        {
            string reference = CommunicationReference(Run("cip-child-connect"));
            string abort = Run("cip-child-abort " + reference);
            string exchange = Run("cip-child-xchg " + reference + " 0x5E 0x35D 2 02");

            // The abort request carries the same reference the connect returned.
            Assert.Contains("<Abort communicationReference=\"" + reference + "\" />", abort);
            Assert.Contains("child: abort response (Success)", abort);
            // the adapter itself refuses it: the abort dropped the reference
            Assert.Contains("ExecuteTransactionsRequest: connection '" + reference + "' is not open.", exchange);
            Assert.Contains("child: transaction response (InvalidConnectionHandleException: Invalid connection handle.)\n", exchange);
            Assert.Contains("<fdt:CommunicationError communicationError=\"Other\" errorCode=\"01\" />", exchange);
            Assert.DoesNotContain("DataExchangeResponse", exchange);
        }
    }
}
