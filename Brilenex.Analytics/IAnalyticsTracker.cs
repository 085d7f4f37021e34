/*
 * Declares the analytics send operations: GA4 events with string parameters,
 * category/action/label/value events, exceptions and download events. The async forms return a
 * TryResult; SendEvent and SendEventGa4 return nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brilenex.Framework;

namespace Brilenex.Analytics
{
    public interface IAnalyticsTracker
    {    
        Task<TryResult> SendEventGa4Async(string eventName, IDictionary<string, string> eventParameters);
        
        void SendEventGa4(string eventName, IDictionary<string, string> eventParameters);

        /// <summary>
        /// ExceptionTracker passes the runtime type name as action and the expanded exception text
        /// as label, and leaves value unset.
        /// </summary>
        Task<TryResult> SendExceptionAsync(string category, string action, string label = null, int? value = null);
        
        Task<TryResult> SendEventAsync(string category, string action, string label = null, int? value = null);
        
        void SendEvent(string category, string action, string label = null, int? value = null);
        
        Task<TryResult> SendDownloadEventAsync(string hostType, bool isAudio, long trackDuration, string format,
            long downloadDuration, bool isEncryptedParameterExist);
    }
}
