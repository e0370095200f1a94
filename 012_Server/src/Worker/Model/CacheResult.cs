using System;

namespace ServerComponent.Worker.Model
{
    /// <summary>
    /// A cached answer and when it was made.
    /// </summary>
    public class CacheResult<T>
    {
        public CacheResult(DateTime timeStamp, T cache)
        {
            TimeStamp = timeStamp;
            Cache = cache;
        }

        public DateTime TimeStamp { get; }
        public T Cache { get; }
    }
}
