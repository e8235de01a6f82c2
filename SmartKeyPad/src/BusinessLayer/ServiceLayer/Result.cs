/*
 * Holds a success flag for loading default settings and a public cancellation token source; a new
 * instance starts with false and null.
 */
using System.Threading;

namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    public class Result
    {
        public CancellationTokenSource loadcancellationToken;
        public bool IsLoadDefaultSettingSuccessful { get; set; }
        public Result()
        {
        }
    }
}
