// Stand-in for Steamworks.NET: the Steam client runs with one user logged on (an id, a nickname, an auth ticket); no DLC is owned, no micro-transaction is authorized, and the overlay opens nothing.
using System;
using System.Collections.Generic;

namespace Steamworks {
    [AttributeUsage(AttributeTargets.Struct, AllowMultiple = false)]
    public class CallbackIdentityAttribute : Attribute {
        public CallbackIdentityAttribute(int callbackNum) {
        }
    }

    public enum EResult {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultNotLoggedOn = 21
    }

    public enum EOverlayToStoreFlag {
        k_EOverlayToStoreFlag_None = 0
    }

    public struct AppId_t {
        public uint m_AppId;

        public AppId_t(uint value) {
            m_AppId = value;
        }

        public override string ToString() {
            return m_AppId.ToString();
        }
    }

    public struct CSteamID {
        public ulong m_SteamID;

        public CSteamID(ulong id) {
            m_SteamID = id;
        }

        public override string ToString() {
            return m_SteamID.ToString();
        }
    }

    public struct HAuthTicket {
    }

    [CallbackIdentity(152)]
    public struct MicroTxnAuthorizationResponse_t {
        public ulong m_ulOrderID;
        public byte m_bAuthorized;
    }

    [CallbackIdentity(163)]
    public struct GetAuthSessionTicketResponse_t {
        public EResult m_eResult;
    }

    // A registration for one kind of Steam callback; what Steam posts reaches every registration alive when it is handed on.
    public sealed class Callback<T> : IDisposable where T : struct {
        public delegate void DispatchDelegate(T param);

        static readonly List<Callback<T>> registered = new List<Callback<T>>();

        readonly DispatchDelegate func;

        public Callback(DispatchDelegate func) {
            this.func = func;
            registered.Add(this);
        }

        public static Callback<T> Create(DispatchDelegate func) {
            return new Callback<T>(func);
        }

        public void Dispose() {
            registered.Remove(this);
        }

        // Steam posts a callback; it is handed on in the next frame.
        internal static void Post(T param) {
            UnityEngine.FrameAfter.Post(() => {
                foreach (var callback in registered.ToArray()) {
                    callback.func(param);
                }
            });
        }
    }

    public static class SteamUser {
        public const ulong UserId = 76561190000000001;
        public const string Nickname = "Player";

        public static CSteamID GetSteamID() {
            return new CSteamID(UserId);
        }

        // The game asks SteamUser (Steamworks.NET has it on SteamFriends).
        public static string GetPlayerNickname(CSteamID steamIDPlayer) {
            return steamIDPlayer.m_SteamID == UserId ? Nickname : null;
        }

        // A ticket of the user's id and the time; the answer that follows says it is good.
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket) {
            var ticket = new List<byte>(BitConverter.GetBytes(UserId));
            ticket.AddRange(BitConverter.GetBytes(DateTime.UtcNow.Ticks));
            pcbTicket = (uint)Math.Min(ticket.Count, Math.Min(cbMaxTicket, pTicket.Length));
            ticket.CopyTo(0, pTicket, 0, (int)pcbTicket);
            Callback<GetAuthSessionTicketResponse_t>.Post(new GetAuthSessionTicketResponse_t {
                m_eResult = EResult.k_EResultOK
            });
            return new HAuthTicket();
        }
    }

    public static class SteamApps {
        // No DLC is owned, so none is installed.
        public static bool BIsDlcInstalled(AppId_t appID) {
            return false;
        }
    }

    public static class SteamUtils {
        public static bool IsOverlayEnabled() {
            return false;
        }
    }

    public static class SteamFriends {
        // There is no overlay: nothing opens.
        public static void ActivateGameOverlayToStore(AppId_t nAppID, EOverlayToStoreFlag eFlag) {
        }
    }
}
