/*
 * Tests that send HART command 0 and connection requests through a started frame, then check what
 * the frame printed or the answers a child helper recorded. Run starts a frame that writes into a
 * StringWriter and passes both to the test. In finally it stops the frame and deletes only the
 * temporary files whose names carry the "dtm-tests-" prefix. DeviceFile and the settings copy in
 * the last test use that prefix, so Run cleans them up. Tests that depend on request order queue
 * everything through FrameHartChild first, then call RunUntilIdle before reading any answer.
 */
using System;
using System.IO;
using CoDIA.Services.Application.Communication.CommunicationManagementService;
using CoDIA.Services.Application.Communication.TransactionManagementService;
using FdtFrame;
using Xunit;

namespace Dtm.Tests
{
    /// <summary>
    /// HART commands to a device behind a gateway channel (part 001 protocol mapping), through the frame.
    /// </summary>
    public class HartTests
    {
        /// <summary>
        /// Writes a per-test device list. The "dtm-tests-" prefix is what lets Run delete the file
        /// afterwards, and a new GUID gives every call its own path.
        /// </summary>
        internal static string DeviceFile(string lines)
        {
            string path = Path.Combine(Path.GetTempPath(), "dtm-tests-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, lines);
            return path;
        }

        /// <summary>
        /// A null deviceFile or settingsFile falls back to the shipped settings and to the
        /// devices.txt next to the test binaries.
        /// </summary>
        internal static void Run(Action<Frame, StringWriter> test, string deviceFile = null, string settingsFile = null)
        {
            StringWriter output = new StringWriter();
            // The frame gets the writer as its output, so everything it prints during start and
            // during the test can be searched afterwards.
            Frame frame = Frame.Start(settingsFile ?? Frame.DefaultSettingsFile, deviceFile ?? Path.Combine(AppContext.BaseDirectory, "devices.txt"), output);
            try
            {
                test(frame, output);
            }
            finally
            {
                // Stop sits in finally, so the frame is stopped whether the test passes or an
                // assertion throws.
                frame.Stop();
                foreach (string file in new[] { deviceFile, settingsFile })
                {
                    // Only paths with the temporary prefix are deleted. The null defaults are
                    // skipped, and a caller's own file without the prefix is left in place.
                    if (file != null && Path.GetFileName(file).StartsWith("dtm-tests-", StringComparison.Ordinal))
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        [Fact]
        public void Command0OnAChannelWithADeviceGivesItsIdentity()
        {
            Run((frame, output) =>
            {
                // Command 0 goes to the device on channel 2 of the default devices file.
                frame.Execute("hart 2 0");
                string text = output.ToString();
                Assert.Contains("child DTM: registered: Success", text);
                // manufacturer 0x26, device type 0x06, device id 0x123456 (bytes 1, 2 and 9..11)
                Assert.Contains("hart HART_CH2 command 0: response code 0, device status 0x00, data FE 26 06 05 06 01 01 08 00 12 34 56 05 04 00 00 00" + Environment.NewLine, text);
                Assert.Contains("hart HART_CH2: closed: Success", text);
                // Putting a newline before "error:" matches only output lines that begin with it.
                // The word appearing inside another message does not fail the test.
                Assert.DoesNotContain(Environment.NewLine + "error:", text);
            });
        }

        [Fact]
        public void StartRegistersTheDeviceModelAndRetriesWaitThroughTheApplicationServer()
        {
            Run((frame, output) =>
            {
                // Start alone must have registered the device model with the parent channel
                // exactly once, before any command runs.
                Assert.Equal(1, frame.ParentChannel.Registrations);
                frame.Execute("hart 1 0");
                Assert.Contains("hart HART_CH1 command 0: response code 0", output.ToString());
                // the device on channel 1 is busy three times: three delayed retries
                Assert.Equal(3, frame.Services.ApplicationServer.DelayRequestCount);
                Assert.DoesNotContain(Environment.NewLine + "error:", output.ToString());
            });
        }

        [Fact]
        public void SilentDeviceFailsAfterThreeRetries()
        {
            Run((frame, output) =>
            {
                // the abort follows the third retry at once: retries that never end fail within seconds
                frame.MaxWait = TimeSpan.FromSeconds(3);
                frame.Execute("hart 3 0");
                string text = output.ToString();
                // IndexOf > 0 requires the no-response message to be present. The next assertion
                // requires the abort message to appear after it in the output.
                int noResponse = text.IndexOf("message: Communication error: No response from HART device.", StringComparison.Ordinal);
                Assert.True(noResponse > 0, text);
                Assert.True(text.IndexOf("message: Communication error: Aborting child communication.", StringComparison.Ordinal) > noResponse, text);
                Assert.Contains("hart HART_CH3 command 0: TransactionAbortedException", text);
                Assert.Equal(3, frame.Services.ApplicationServer.DelayRequestCount);
                // The text "still busy" must not appear anywhere in the output of this run.
                Assert.DoesNotContain("still busy", text);
            });
        }

        [Fact]
        public void CommunicationErrorWithoutStatusAbortsWithAMessage()
        {
            Run((frame, output) =>
            {
                // The device file passed below replaces the default list with a single device on
                // channel 2 whose last field is "timeout". Its command 0 must abort with the
                // no-data message and print no error line.
                frame.Execute("hart 2 0");
                string text = output.ToString();
                Assert.Contains("message: Communication error: Response doesn't contain any data.", text);
                Assert.Contains("hart HART_CH2 command 0: TransactionAbortedException", text);
                Assert.DoesNotContain(Environment.NewLine + "error:", text);
            }, DeviceFile("2 0x26 0x06 0x123456 PT-101 timeout\n"));
        }

        [Fact]
        public void OpensAfterARefusedParentOpenWithTwoWaitingAreAnswered()
        {
            Run((frame, output) =>
            {
                FrameHartChild child = FrameHartChild.Of(frame);
                string address = frame.Gateway.Address;
                // With the gateway address changed, the parent open is refused. All three opens
                // are queued before RunUntilIdle, so every waiting request must get a failed
                // answer, not only the first.
                frame.Gateway.Address = "192.168.1.99";
                int[] refused = { child.OpenRequest("HART_CH2"), child.OpenRequest("HART_CH2"), child.OpenRequest("HART_CH2") };
                frame.RunUntilIdle();
                foreach (int open in refused)
                {
                    Assert.NotNull(child.Answer(open));
                    Assert.False(child.Answer(open).Result.IsSuccess());
                }
                // After the original address is restored, a fresh open on the same channel must
                // succeed.
                frame.Gateway.Address = address;
                int later = child.OpenRequest("HART_CH2");
                frame.RunUntilIdle();
                Assert.NotNull(child.Answer(later));
                Assert.True(child.Answer(later).Result.IsSuccess(), output.ToString());
            });
        }

        [Fact]
        public void OpenWithTheNameAndReferenceOfAnOpenConnectionIsRefused()
        {
            Run((frame, output) =>
            {
                FrameHartChild child = FrameHartChild.Of(frame);
                // The ids are taken in advance so both opens can go straight to the server with
                // the same reference 7 and the same name.
                int first = child.NextId(), second = child.NextId();
                child.Server.OpenConnectionRequest(first, 7, "HART_CH2-twice", new OpenRequestParameters("HART_CH2"));
                frame.RunUntilIdle();
                Assert.True(child.Answer(first).Result.IsSuccess(), output.ToString());
                // A second open with the reference and name of a connection that is still open
                // must be answered with InvalidConnectionHandleException.
                child.Server.OpenConnectionRequest(second, 7, "HART_CH2-twice", new OpenRequestParameters("HART_CH2"));
                frame.RunUntilIdle();
                Assert.NotNull(child.Answer(second));
                Assert.IsType<InvalidConnectionHandleException>(child.Answer(second).Result);
            });
        }

        [Fact]
        public void AbortOfAConnectionWaitingForActivationAnswersItsRequest()
        {
            // The settings copy carries the temporary prefix so Run deletes it.
            string settings = Path.Combine(Path.GetTempPath(), "dtm-tests-" + Guid.NewGuid().ToString("N") + ".ini");
            // Lowering MaxParallelTransactions to 1 makes B's execute wait for activation while
            // A's runs. The Replace changes nothing unless the shipped file holds exactly
            // "MaxParallelTransactions=4".
            File.WriteAllText(settings, File.ReadAllText(Frame.DefaultSettingsFile).Replace("MaxParallelTransactions=4", "MaxParallelTransactions=1"));
            Run((frame, output) =>
            {
                FrameHartChild child = FrameHartChild.Of(frame);
                int openA = child.OpenRequest("HART_CH2");
                int openB = child.OpenRequest("HART_CH1");
                frame.RunUntilIdle();
                // Both executes and the abort are queued before RunUntilIdle, so the abort reaches
                // B while it still waits for activation.
                int executeA = child.ExecuteRequest(child.Answer(openA).Handle, 0, null);
                int executeB = child.ExecuteRequest(child.Answer(openB).Handle, 0, null);
                int abortB = child.AbortRequest(child.Answer(openB).Handle);
                frame.RunUntilIdle();
                Assert.True(child.Answer(abortB).Result.IsSuccess());
                Assert.True(child.Answer(executeA).Result.IsSuccess(), output.ToString());
                Assert.NotNull(child.Answer(executeB));
                // The waiting execute must still be answered, with TransactionAbortedException,
                // while A completes normally.
                Assert.IsType<TransactionAbortedException>(child.Answer(executeB).Result);
            }, null, settings);
        }
    }
}
