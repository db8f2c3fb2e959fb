/*
 * Sends a local move and records the server's answer. The request's message gets the request's
 * eTag as its row version, is serialized to JSON and encrypted with the network key salted by its
 * game id. It is then posted with the game id as form fields. The reply is decrypted with a key
 * salted by the board's current game id and parsed into one NetworkResponse marked Sent. That
 * response and a status are stored in the SendRequest, whose status is NotReady until the
 * coroutine finishes.
 */
using System.Collections;
using System.Collections.Generic;
using qualenia;
using qualenia.Functional;
using Newtonsoft.Json;

using com.belvaro;
using com.belvaro.rtnetwork;

public class SrSender : UnityEngine.MonoBehaviour, ISender
{
	public WwwCall wwwCall;
	private readonly QualeniaLog mLogger = QualeniaLogger.GetLog("SrSender");

    static private Exceptional<NetworkResponse> ParseResult(string data)
    {
        // Deserialization errors are captured in the Exceptional rather than thrown.
        return Exceptional.From(
            () =>
            {
                SrNetworkSingleMoveReturn jData = JsonConvert.DeserializeObject<SrNetworkSingleMoveReturn>(data);
                return new NetworkResponse(jData.moveorder, jData.rowversion, new SrNetworkMessage(jData.game, jData.movedata, NetworkMessageType.Sent));
            }
        );
    }

	public IEnumerator Send(SendRequest request)
	{
		request.status = NetworkStatus.NotReady;
		
		Dictionary<string, string> headers = new Dictionary<string,string>();

        // The message must be an SrSendNetworkMessage; with any other type the cast gives null and
        // the next line throws.
        SrSendNetworkMessage m = request.message as SrSendNetworkMessage;
        // The eTag goes out as the message's row version.
        m.RowVersion = request.eTag;

        string sendData = Newtonsoft.Json.JsonConvert.SerializeObject(m);

        // The outgoing key is salted by the message's own game id.
        Aes128Key key = SrConfig.networkKey.Salt(m.GameId);

        AesString crypt = AesUtils.EncodeAesString(key, sendData);

        UnityEngine.WWWForm formData = new UnityEngine.WWWForm();
        formData.AddField("Data", crypt.ToString());
        // The game id is sent as a plain field next to the encrypted data.
        formData.AddField("GameId", m.GameId.ToString());

        // No extra headers are added.
        WwwRun wwwRun = new WwwRun(wwwCall.Generate(formData.data, headers));
        yield return wwwCall.RunWww(wwwRun);

        // The reply key is salted by the board's current game id, parsed from text, so that id
        // must be numeric.
        Exceptional<string> decrypted = NetworkHelpers.GetDecrypted(wwwRun, SrConfig.networkKey.Salt(int.Parse(NetworkBattleBoard.Instance.GetGameId())));

        decrypted.
            SelectMany(ParseResult).
            MatchAction(
                (NetworkResponse res) =>
                {
                    request.response = res;
                    request.errorMessage = null;
                    request.status = NetworkStatus.Ready;
                },
                (System.Exception ex) =>
                {
                    request.response = null;
                    request.errorMessage = ex.Message;
                    mLogger.LogWarning(ex.Message);
                    // A NetworkException keeps its own status; any other exception is Fatal and is
                    // the only case reported to telemetry.
                    request.status = ex is NetworkException ? (ex as NetworkException).status : NetworkStatus.Fatal;

                    if (request.status == NetworkStatus.Fatal)
                    {
                        SrTelemetry.Instance.SaveExceptionWithTrace(ex, "SrSender.Send");
                    }
                }
            );
	}

}
