/*
 * Maps an error group name and an integer status code to a RetryBehavior that holds an action, a
 * retry count and a retry delay, and falls back to a default when the pair is not listed.
 * RetryBehaviorConfiguration is itself the two-level table (group to code to behavior), with the
 * default kept beside it. Configuration_DeviceModelBasis builds two filled tables with collection
 * initializers. Both builders read an optional "Running.Retries" value from the module attributes,
 * defaulting to 40, and use it as the retry count for code 34.
 */
using System.Collections.Generic;

namespace DeviceModel.Configuration
{
    /// <summary>
    /// The outer key is the group name and the inner key is the status code. Lookups go through
    /// GetRetryBehavior, so an unlisted pair gets DefaultRetryBehavior instead of a
    /// KeyNotFoundException.
    /// </summary>
    public class RetryBehaviorConfiguration : Dictionary<string, Dictionary<int, RetryBehavior>>
    {
        /// <summary>
        /// This field is public and writable, so the fallback can be replaced after construction.
        /// </summary>
        public RetryBehavior DefaultRetryBehavior;

        public RetryBehaviorConfiguration()
        {
            this.DefaultRetryBehavior = new RetryBehavior(0, ActionOnError.Abort, 0, 0);
        }

        public RetryBehaviorConfiguration(ActionOnError defaultAction)
        {
            this.DefaultRetryBehavior = new RetryBehavior(0, defaultAction, 0, 0);
        }

        /// <summary>
        /// The arguments fill RetryBehavior's last three slots, so the fallback here carries code
        /// 0, the given action, then maxRetryCount, then retryDelay.
        /// </summary>
        public RetryBehaviorConfiguration(ActionOnError defaultAction, int maxRetryCount, int retryDelay)
        {
            this.DefaultRetryBehavior = new RetryBehavior(0, defaultAction, maxRetryCount, retryDelay);
        }

        /// <summary>
        /// Returns the listed entry only when both the group and the code are present. Example with
        /// GetRetryBehaviorConfiguration: ("CIPGeneralStatus", 6) yields Abort with 10 retries and
        /// delay 300, while code 7 or an unknown group yields the default, Abort with 0 retries. A
        /// null group makes ContainsKey throw ArgumentNullException.
        /// </summary>
        public RetryBehavior GetRetryBehavior(string group, int code)
        {
            RetryBehavior retryBehavior = this.DefaultRetryBehavior;
            if (this.ContainsKey(group))
            {
                Dictionary<int, RetryBehavior> subConfiguration = this[group];

                if (subConfiguration.ContainsKey(code))
                {
                    retryBehavior = subConfiguration[code];
                }
            }
            return retryBehavior;
        }
    }

    internal class Configuration_DeviceModelBasis
    {
        public const string SupportedLanguages = "en-US;de-DE";
        public const uint ManufacturerID = 1u;
        public const string DeviceIdString = "1769sc-xF4IH";
        public const uint DeviceType = 10u;
        public const string MaxParallelTransactions = "MaxParallelTransactions";
        public const string StatusScanRunningRetries = "Status.Scan.Running.Retries";
        public const string StatusCommunicationRunningRetries = "Status.Communication.Running.Retries";

        /// <summary>
        /// Unlisted pairs abort without retrying. Example: when moduleAttributes is null or lacks
        /// "Running.Retries", code 34 under "CIPCommmandStatus" retries 40 times with delay 500.
        /// With {"Running.Retries": 60}, it retries 60 times.
        /// </summary>
        public static RetryBehaviorConfiguration GetRetryBehaviorConfiguration(Dictionary<string, int> moduleAttributes)
        {
            int runningRetries = GetConfigurationValue(moduleAttributes, BehaviorConfiguration.RunningRetries, 40);

            return new RetryBehaviorConfiguration
            {
                { "CIPGeneralStatus",
                    new Dictionary<int, RetryBehavior>{
                            { GeneralStatusCode.PARTIAL_RESPONSE,
                                new RetryBehavior(GeneralStatusCode.PARTIAL_RESPONSE, ActionOnError.Abort, 10, 300)},

                            { GeneralStatusCode.GENERAL_ERROR,
                                new RetryBehavior(GeneralStatusCode.GENERAL_ERROR, ActionOnError.Abort, 10, 500)},
                        }
                },
                { "CIPCommmandStatus",
                    new Dictionary<int, RetryBehavior>{
                            { 32,
                                new RetryBehavior(32, ActionOnError.Abort, 100, 300)},

                            { 34,
                                new RetryBehavior(34,ActionOnError.Abort, runningRetries, 500)},
                        }
                },
                { "CIPDeadReason",
                    new Dictionary<int, RetryBehavior>{
                            { 0,
                                new RetryBehavior(0, ActionOnError.Abort, 3, 300)},

                        }
                }
            };
        }

        /// <summary>
        /// Unlike the table above, any group or code outside the two listed entries forwards with 3
        /// retries and delay 300 instead of aborting. The listed entries forward as well.
        /// </summary>
        public static RetryBehaviorConfiguration GetScanServiceErrorCodeConfiguration(Dictionary<string, int> moduleAttributes)
        {
            int runningRetries = GetConfigurationValue(moduleAttributes, BehaviorConfiguration.RunningRetries, 40);

            return new RetryBehaviorConfiguration(ActionOnError.Forward, 3, 300)
            {
                { "CIPCommmandStatus",
                    new Dictionary<int, RetryBehavior>{
                            { 32,
                                new RetryBehavior(32, ActionOnError.Forward, 100, 300)},

                            { 34,
                                new RetryBehavior(34,ActionOnError.Forward, runningRetries, 500)},
                        }
                }
            };
        }


        /// <summary>
        /// A null dictionary and a missing key both give defaultValue. A present key is used as
        /// stored, even when its value is zero or negative.
        /// </summary>
        private static int GetConfigurationValue(Dictionary<string, int> configData, string key, int defaultValue)
        {
            int result = defaultValue;

            if (configData != null)
            {
                result = (configData.ContainsKey(key) ? configData[key] : defaultValue);
            }

            return result;
        }

        public class BehaviorConfiguration
        {
            public const string RunningRetries = "Running.Retries";
        }

        public class GeneralStatusCode
        {
            public const byte SUCCESS = 0;
            public const byte PATH_SEGMENT_ERROR = 4;
            public const byte PATH_DESTINATION_UNKNOWN = 5;
            public const byte PARTIAL_RESPONSE = 6;
            public const byte ATTRIBUTE_LIST_ERROR = 10;
            public const byte UDT_BUFFER_TOO_SHORT = 17;
            public const byte INSUFFICIENT_COMMAND_DATA = 19;
            public const byte MISSING_ATTRIBUTE_LIST_ENTRY_DATA = 28;
            public const byte PATH_SIZE_INVALID = 38;
            public const byte GENERAL_ERROR = 255;
        }
    }
}
