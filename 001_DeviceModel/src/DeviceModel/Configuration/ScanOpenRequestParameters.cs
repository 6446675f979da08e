using CoDIA.Services.Application.Communication.CommunicationManagementService;

namespace DeviceModel.Configuration
{
    /// <summary>
    /// Scan request parameter
    /// </summary>
    public class ScanOpenRequestParameters : OpenRequestParameters
    {
        /// <summary>
        /// Retry configuration
        /// </summary>
        public RetryBehaviorConfiguration RetryBehaviorConfiguration { get; private set; }

        /// <summary>
        /// Constructor of the scan request parameter
        /// </summary>
        /// <param name="retryBehaviorConfiguration">Retry configuration.</param>
        public ScanOpenRequestParameters(string channelIdentifier, RetryBehaviorConfiguration retryBehaviorConfiguration)
            : base(channelIdentifier)
        {
            // This is stored as given and may be null. Callers reading the retry settings should
            // expect that.
            RetryBehaviorConfiguration = retryBehaviorConfiguration;
        }
    }
}
