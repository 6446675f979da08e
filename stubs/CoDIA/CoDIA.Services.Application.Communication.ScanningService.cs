// Stand-in for the CoDIA framework: CoDIA.Services.Application.Communication.ScanningService (members the parts call).
using System;
using System.Collections;
using System.Collections.Generic;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;

namespace CoDIA.Services.Application.Communication.ScanningService
{
    /// <summary>
    /// Scanning server. StartScanRequest is answered at once with StartScanResponse (and a handle);
    /// the result follows with ScanFinishedNotification for that handle. CancelRequest is answered with
    /// CancelResponse.
    /// </summary>
    public interface IScanningServer
    {
        void StartScanRequest(int requestId);
        void StartScanRequest(int requestId, ScanParameters parameters);
        void CancelRequest(int requestId, ScanningHandle handle);
    }

    /// <summary>
    /// Scanning client: the answers and the end-of-scan notification.
    /// </summary>
    public interface IScanningClient : IAbstractClient
    {
        void StartScanResponse(int requestId, CoDIAException result, ScanningHandle handle);
        void CancelResponse(int requestId, CoDIAException result, ScanningHandle handle);
        void ScanFinishedNotification(CoDIAException result, ScanningHandle handle, FoundDevicesInformation devices);
    }

    /// <summary>
    /// How a port offers scanning.
    /// </summary>
    public enum ScanningPortMode
    {
        ScanningNotSupported,
        ScanningSupported
    }

    /// <summary>
    /// Protocol specific scan parameters derive from this class.
    /// </summary>
    [Serializable]
    public class ScanParameters
    {
    }

    /// <summary>
    /// Identifies one running scan. Each handle is unique; ToString shows its number.
    /// </summary>
    [Serializable]
    public class ScanningHandle
    {
        private static int _lastId;
        private readonly int _id;

        public ScanningHandle()
        {
            _id = System.Threading.Interlocked.Increment(ref _lastId);
        }

        public override string ToString()
        {
            return "ScanningHandle#" + _id;
        }
    }

    /// <summary>
    /// One device found by a scan; protocol specific classes derive from it.
    /// </summary>
    [Serializable]
    public abstract class FoundDeviceInformation
    {
    }

    /// <summary>
    /// The devices a scan found, in the order they were added.
    /// </summary>
    [Serializable]
    public class FoundDevicesInformation : IEnumerable<FoundDeviceInformation>
    {
        private readonly List<FoundDeviceInformation> _devices = new List<FoundDeviceInformation>();

        protected void AddDevice(FoundDeviceInformation device)
        {
            _devices.Add(device);
        }

        public IEnumerator<FoundDeviceInformation> GetEnumerator()
        {
            return _devices.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// The server cannot start a scan with these (or without) parameters.
    /// </summary>
    [Serializable]
    public class CannotStartScanningException : CoDIAException
    {
        public CannotStartScanningException()
            : base("Scanning cannot be started.")
        {
        }
    }

    /// <summary>
    /// The scan was cancelled before it finished.
    /// </summary>
    [Serializable]
    public class ScanningCanceledException : CoDIAException
    {
        public ScanningCanceledException()
            : base("Scanning canceled.")
        {
        }
    }

    /// <summary>
    /// The scan failed; the inner code, when given, tells why.
    /// </summary>
    [Serializable]
    public class ScanningFailedException : CoDIAException
    {
        public ScanningFailedException()
            : base("Scanning failed.")
        {
        }

        public ScanningFailedException(CoDIAException innerException)
            : base("Scanning failed.", innerException)
        {
        }
    }
}
