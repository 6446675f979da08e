/*
 * Runs HART channel scans through the frame inside HartTests.Run, which supplies the frame and its
 * output. The tests check the printed progress, result and device lines, and the ScansFinished
 * records of the frame's HART child.
 */
using System;
using FdtFrame;
using Xunit;

namespace Dtm.Tests
{
    /// <summary>
    /// Scans of a gateway channel for its HART device (part 001 child scan), through the frame.
    /// </summary>
    public class HartScanTests
    {
        [Fact]
        public void ScanListsTheDeviceOfTheChannelWithProgress()
        {
            HartTests.Run((frame, output) =>
            {
                frame.Execute("scan 2");
                string text = output.ToString();
                Assert.Contains("progress: Scanning ... 25%", text);
                Assert.Contains("progress: closed", text);
                Assert.Contains("(HART_CH2): finished: Success, 1 device(s)", text);
                Assert.Contains("device: tag \"PT-101  \", manufacturer 0x26, device type 0x06", text);
                // the device id is read most significant byte first
                Assert.Contains("device id 0x123456, address 12 34 56,", text);
                // A line starting with "error:" would mean the scan reported an error, even though
                // it succeeded.
                Assert.DoesNotContain(Environment.NewLine + "error:", text);
            });
        }

        [Fact]
        public void ScanWhoseConnectionCannotBeOpenedListsNoDevice()
        {
            HartTests.Run((frame, output) =>
            {
                // With the gateway address changed, the scan's connection is expected to fail.
                frame.Gateway.Address = "192.168.1.99";
                frame.Execute("scan 2");
                Assert.Contains("(HART_CH2): finished: ScanningFailedException", output.ToString());
                // Assert.Single also requires that exactly one scan finished.
                Assert.EndsWith(", 0 device(s)", Assert.Single(FrameHartChild.Of(frame).ScansFinished));
            });
        }

        [Fact]
        public void CancellingAQueuedScanLetsTheScanBehindItRun()
        {
            HartTests.Run((frame, output) =>
            {
                // Queues scans of channels 2, 1 and 2. The asserts show that "cancel 2" cancels
                // the second queued scan (channel 1), not channel 2: both channel 2 scans still
                // succeed, and the third runs after the cancelled one.
                frame.Execute("scan 2 1 2 cancel 2");
                Assert.Equal(3, FrameHartChild.Of(frame).ScansFinished.Count);
                Assert.EndsWith("(HART_CH2): Success, 1 device(s)", FrameHartChild.Of(frame).ScansFinished[0]);
                Assert.EndsWith("(HART_CH1): ScanningCanceledException, 0 device(s)", FrameHartChild.Of(frame).ScansFinished[1]);
                Assert.EndsWith("(HART_CH2): Success, 1 device(s)", FrameHartChild.Of(frame).ScansFinished[2]);
            });
        }
    }
}
