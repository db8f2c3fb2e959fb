/*
 * Turns a finished web request into plain text, then a parsed result envelope, then a decrypted
 * payload. Each outcome is wrapped in Exceptional, so a failure travels as a NetworkException that
 * carries a NetworkStatus. GetDecrypted chains GetWwwText, GetResultMessage and DecryptAes in that
 * order. The ParseJson overloads deserialize with Json.NET and log serialization errors before
 * rethrowing them into Exceptional.From.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using qualenia;
using qualenia.Functional;

namespace com.belvaro.rtnetwork
{
    public class NetworkHelpers
    {
        private static readonly Func<string, qualenia.Functional.Exceptional<string>> cont =
            (text) => { return new Exceptional<string>(text); };

        /// <summary>
        /// The incoming exception is not used, so any decoding failure becomes the same fixed
        /// FatalError NetworkException.
        /// </summary>
        private static readonly Func<Exception, Exceptional<string>> exceptCont =
            (ex) =>
            {
                return Exceptional<string>.Raise( new NetworkException("Error decoding aes", NetworkStatus.FatalError));
            };

        public static Exceptional<string> GetWwwText(WwwRun run)
        {
            if (run.IsGood)
            {
                return new Exceptional<string>(run.Text);
            }
            else
            {
                var networkStatus = NetworkStatus.FatalError;

                Debug.LogWarning($"[GetWwwText] run.ResponseCode = {run.ResponseCode}");

                // Maps the HTTP code to a status: 409 becomes OutOfSync, 408 and -1 become
                // RetryRequred, and every other failing code stays FatalError.
                if (run.ResponseCode == 409)
                {
                    networkStatus = NetworkStatus.OutOfSync;
                }
                else if (run.ResponseCode == 408)
                {
                    networkStatus = NetworkStatus.RetryRequred;
                } else if (run.ResponseCode == -1)
                {
                    networkStatus = NetworkStatus.RetryRequred;
                }

                // Only the FatalError case sends a trace to the server, so conflicts and timeouts
                // produce no telemetry.
                if (networkStatus == NetworkStatus.FatalError)
                {
                    TelemetrySaver.SaveTraceOnServer("Server answer with error", run.TextOrError,
                        "NetworkHelpers.GetWwwText", true);
                }

                return Exceptional<string>.Raise(new NetworkException(run.TextOrError, networkStatus));
            }

        }

        public static Exceptional<string> DecryptAes(string enc, Aes128Key key)
        {   
            // Match picks cont for a decoded string and exceptCont for a failure.
            return AesUtils.DecodeAes128String(enc, key).Match( cont, exceptCont);
           
        }

        public static Exceptional<string> GetDecrypted(WwwRun run, Aes128Key key)
        {
            // Each stage works on the previous stage's string: first the response text, then the
            // data field of the JSON envelope, then its AES-128 decryption with key.
            return GetWwwText(run)
                .SelectMany(GetResultMessage)
                .SelectMany((enc) => DecryptAes(enc, key));
        }

        public static Exceptional<T> ParseJson<T>(string txt)
        {
            return Exceptional.From(() =>
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(txt);
                }
                catch (JsonSerializationException ex)
                {
                    // Only JsonSerializationException is logged here; other Json.NET errors, such
                    // as JsonReaderException for malformed text, propagate without this log.
                    Debug.LogError(string.Format("Error parsing '{0}' | ex = {1}", txt, ex.Message));
                    throw;
                }
            });
        }

        public static Exceptional<T> ParseJson<T>(string txt, JsonSerializerSettings settings)
        {
            return Exceptional.From(() =>
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(txt, settings);
                }
                catch (JsonSerializationException ex)
                {
                    Debug.LogError(string.Format("Error parsing '{0}' | ex = {1}", txt, ex.Message));
                    throw;
                }
            });
        }

        public static Exceptional<string> GetResultMessage(string text)
        {
            Exceptional<NetworkEncryptedResult> exEncRes = ParseJson<NetworkEncryptedResult>(text);

            return exEncRes.Bind(e =>
            {
                // A result of err becomes FatalError with the server's message, a missing data
                // field becomes RetryRequred, and otherwise the data string is passed on.
                if (e.result == NetworkEncryptedResultEnum.err)
                {
                    return Exceptional<string>.Raise(new NetworkException(e.message, NetworkStatus.FatalError));
                }
                else if (e.data == null)
                {
                    return Exceptional<string>.Raise(new NetworkException("Null data", NetworkStatus.RetryRequred));
                }
                else
                {
                    return new Exceptional<string>(e.data);
                }
            });
        }
    }
}
