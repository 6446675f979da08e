/*
 * Tests that drive child DTM add, remove and address commands on the gateway's channels, each run
 * on a frame started from the shipped settings and device list. Run applies an optional prepare
 * step, then echoes every command as "> command" before executing it, and returns the whole output
 * after stopping the frame. The numbers in the expected responses count requests across one run:
 * each add or remove prints a validate response and then the action's response, and
 * children-addresses prints one. The echo lines let assertions skip startup output by cutting from
 * the first command.
 */
using System;
using System.IO;
using FdtFrame;
using Xunit;

namespace Dtm.Tests
{
    /// <summary>
    /// Child DTMs under the gateway's channels (part 001, D4) through the frame's topology commands.
    /// </summary>
    public class TopologyTests
    {
        private static string Run(Action<Frame> prepare, params string[] commands)
        {
            StringWriter output = new StringWriter();
            Frame frame = Frame.Start(Frame.DefaultSettingsFile, Path.Combine(AppContext.BaseDirectory, "devices.txt"), output);
            try
            {
                // prepare runs after Start and before any command, so it can change the frame's
                // project without producing numbered requests.
                prepare?.Invoke(frame);
                foreach (string command in commands)
                {
                    output.WriteLine("> " + command);
                    frame.Execute(command);
                }
            }
            finally
            {
                frame.Stop();
            }
            // The output is read only after finally has stopped the frame, so anything printed
            // while stopping is included.
            return output.ToString();
        }

        [Fact]
        public void ChildrenAreCountedAddedWithSlaveAddressZeroRemovedAndTheirAddressesAcknowledged()
        {
            // PT-101-DTM is put straight into the project's children, so no numbered request is
            // made for it. Numbering begins at 1 with the first child-add: adds take 1-4, the two
            // removes 5-8, addresses 9, and the last remove 10-11.
            string output = Run(frame => frame.Topology.Children.Add(new ChildDtm("PT-101-DTM", frame.Topology.FindChannel("HART_CH2"), TopologyCommands.ChildDocument("5"))),
                "child-add HART_CH1 TT-202-DTM 5",
                "child-add HART_CH1 TT-203-DTM 7",
                "child-remove HART_CH1 TT-202-DTM",
                "child-remove HART_CH2 PT-101-DTM",
                "children-addresses HART_CH1 <list/>",
                "child-remove HART_CH1 TT-203-DTM");

            // Children are expected with slave address 0, whatever address the add command gave.
            // The printed document has " />" where ChildDocument writes "/>".
            string zero = TopologyCommands.ChildDocument("0").Replace("\"/>", "\" />");
            // Removing "\r" lets the "\n" in the expected strings match on platforms whose line
            // ending is "\r\n".
            Assert.Contains("ValidateAddChildDtmResponse(1): Success\nAddChildDtmResponse(2): Success\nchild TT-202-DTM on HART_CH1: " + zero, output.Replace("\r", ""));
            Assert.Contains("ValidateAddChildDtmResponse(3): Success\nAddChildDtmResponse(4): Success\nchild TT-203-DTM on HART_CH1: " + zero, output.Replace("\r", ""));
            Assert.Contains("ValidateRemoveChildDtmResponse(5): Success\nRemoveChildDtmResponse(6): Success", output.Replace("\r", ""));
            // PT-101-DTM was in the frame's project before the first validate: the DTM counted it
            Assert.Contains("ValidateRemoveChildDtmResponse(7): Success\nRemoveChildDtmResponse(8): Success", output.Replace("\r", ""));
            Assert.Contains("SetChildrenAdressesResponse(9): Success, <list/>\nchild TT-203-DTM on HART_CH1: " + zero, output.Replace("\r", ""));
            // both children of HART_CH1 were counted: the second is removed too
            Assert.Contains("ValidateRemoveChildDtmResponse(10): Success\nRemoveChildDtmResponse(11): Success", output.Replace("\r", ""));
            // Starting the search at the first echoed child-add keeps startup messages out of the
            // no-message and no-error checks.
            string commands = output.Substring(output.IndexOf("> child-add", StringComparison.Ordinal));
            Assert.DoesNotContain("message:", commands);
            Assert.DoesNotContain("error:", commands);
        }

        [Fact]
        public void RemoveFromAChannelWithoutChildrenIsRefused()
        {
            // HART_CH0 has no children, so validation refuses the removal and no remove request
            // numbered 2 follows.
            string output = Run(null, "child-remove HART_CH0 TT-202-DTM");

            Assert.Contains("ValidateRemoveChildDtmResponse(1): InvalidChannelException: Channel HART_CH0 has no children to be removed.", output);
            Assert.DoesNotContain("RemoveChildDtmResponse(2)", output);
        }

        [Fact]
        public void ChildDocumentWithoutBusInformationShowsAddressCannotBeSet()
        {
            // With "nobus" the add still succeeds, but the message reports that the address cannot
            // be set. The child keeps the document given by ChildDocument(null).
            string output = Run(null, "child-add HART_CH2 PT-101-DTM nobus");

            Assert.Contains("ValidateAddChildDtmResponse(1): Success\nmessage: Adding child: Address of child DTM cannot be set.\nAddChildDtmResponse(2): Success\n"
                + "child PT-101-DTM on HART_CH2: " + TopologyCommands.ChildDocument(null), output.Replace("\r", ""));
        }
    }
}
