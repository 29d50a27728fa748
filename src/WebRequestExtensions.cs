/*
 * Adds CancellationToken overloads to HttpWebRequest's async request-stream and response calls.
 * Both overloads go through WithCancellation, which ties the token to request.Abort for as long as
 * the call runs.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Caldelor.Terminology
{
    /// <summary>
    /// The token aborts the request; a call ended that way throws OperationCanceledException
    /// rather than the WebException the abort raises.
    /// </summary>
    internal static class WebRequestExtensions
    {
        public static Task<Stream> GetRequestStreamAsync(this HttpWebRequest request, CancellationToken cancelToken)
        {
            return WithCancellation(request, request.GetRequestStreamAsync, cancelToken);
        }

        public static Task<WebResponse> GetResponseAsync(this HttpWebRequest request, CancellationToken cancelToken)
        {
            return WithCancellation(request, request.GetResponseAsync, cancelToken);
        }

        private static async Task<T> WithCancellation<T>(HttpWebRequest request, Func<Task<T>> call, CancellationToken cancelToken)
        {
            // Disposing the registration when the call ends keeps a later cancel from aborting a
            // request that has already finished. A token that is already cancelled runs Abort at
            // once.
            using (cancelToken.Register(request.Abort))
            {
                try
                {
                    return await call();
                }
                catch (WebException) when (cancelToken.IsCancellationRequested)
                {
                    throw new OperationCanceledException(cancelToken);
                }
            }
        }
    }
}
