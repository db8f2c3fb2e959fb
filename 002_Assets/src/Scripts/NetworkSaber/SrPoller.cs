/*
 * Fetches moves the client has not yet seen. Poll asks the server for moves after the caller's
 * sequence number in the current game and waits for the web call. It then decrypts the reply with
 * the network key salted by the game id, parses it into responses and writes the outcome into the
 * PollRequest. request.status stays NotReady until the coroutine ends with Ready, the status
 * carried by a NetworkException, or Fatal for any other error. Each successful parse also updates
 * a shared base action time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using qualenia;
using qualenia.Functional;
using System.Linq;
using Newtonsoft.Json;

using com.belvaro;
using com.belvaro.rtnetwork;

public class SrPoller : MonoBehaviour, IPoller
{
	public WwwCall wwwCall;
	private readonly QualeniaLog logger = QualeniaLogger.GetLog("SrReceiver");

    /// <summary>
    /// Deserialization errors are captured in the returned Exceptional rather than thrown.
    /// </summary>
    static private Exceptional<IEnumerable<NetworkResponse>> ParseResult(string data)
    {
        return Exceptional.From(
            () =>
            {
                SrNetworkListMovesReturn jData = JsonConvert.DeserializeObject<SrNetworkListMovesReturn>(data);
                // Side effect of every successful parse: the server's base action time is written
                // to a static field read elsewhere.
                BattleboardOnlineHandler.base_action_time = jData.baseactiontime;
                // Each move keeps its own move order but shares the reply-wide row version and
                // game.
                return jData.moves.Select((SrNetworkMoveInfo moveinfo) => new NetworkResponse(moveinfo.moveorder, jData.rowversion, new SrNetworkMessage(jData.game, moveinfo.movedata, NetworkMessageType.Received)));
            }
        );
    }

	public IEnumerator Poll(PollRequest request)
	{
		request.status = NetworkStatus.NotReady;

		Dictionary<string, string> getparams = new Dictionary<string, string>();
		// Requests moves starting after the last one held; e.g. sequenceNum 4 asks for MoveOrder
		// 5.
		getparams.Add("MoveOrder", (request.sequenceNum + 1).ToString());
		getparams.Add("GameId", NetworkBattleBoard.Instance.GetGameId());
		getparams.Add("version", SrConfig.networkVersion);

        WwwRun wwwRun = new WwwRun(wwwCall.Generate(getparams));
        yield return wwwCall.RunWww(wwwRun);

        // The game id must be numeric because it is parsed to an int to salt the key.
        Exceptional<string> decrypted = NetworkHelpers.GetDecrypted(wwwRun, SrConfig.networkKey.Salt(int.Parse(NetworkBattleBoard.Instance.GetGameId())));
        
        decrypted.
            SelectMany(ParseResult).
            MatchAction(
                (IEnumerable<NetworkResponse> res) =>
                {
                    // ToArray runs the deferred projection here and fixes the result.
                    request.response = res.ToArray();
                    request.errorMessage = null;
                    request.status = NetworkStatus.Ready;
                },
                (System.Exception ex) =>
                {
                    request.response = null;
                    request.errorMessage = ex.Message;
                    logger.LogWarning(ex.Message);
                    // A NetworkException passes its own status through; any other exception counts
                    // as Fatal.
                    request.status = ex is NetworkException ? (ex as NetworkException).status : NetworkStatus.Fatal;

                    if (request.status == NetworkStatus.Fatal)
                    {
                        // Only fatal failures are reported to telemetry.
                        SrTelemetry.Instance.SaveExceptionWithTrace(ex, "SrPoller.Poll");
                    }
                }
            );
    }
}
