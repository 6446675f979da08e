/*
 * Holds one retry rule, set once in the constructor: the error code it covers, how many retries
 * and the delay between them, and whether a final failure is forwarded or aborts. Translator reads
 * a MaxRetryCount of -1 as unlimited.
 */
namespace DeviceModel.Configuration
{
    public enum ActionOnError
    {
        Forward = 0,
        Abort = 1
    }

    public class RetryBehavior
    {
        public RetryBehavior(int errorCode, ActionOnError behaviour, int maxRetryCount, int delay_ms)
        {
            this.ErrorCode = errorCode;
            this.MaxRetryCount = maxRetryCount;
            this.RetryDelay = delay_ms;
            this.Action = behaviour;

        }
        public int ErrorCode { get; private set; }

        public int MaxRetryCount { get; private set; }

        public int RetryDelay { get; private set; }

        public ActionOnError Action { get; private set; }
    }
}
