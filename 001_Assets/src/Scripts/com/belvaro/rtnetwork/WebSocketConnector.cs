/*
 * Adapts a WebSocketUnity component to UnityEvents wired in the inspector. Awake subscribes to the
 * component's four events, and Connect stores the URL and starts connecting. Each socket callback
 * logs and then raises the matching UnityEvent, with incoming text passed to onMessage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace com.belvaro.rtnetwork
{
    public class WebSocketConnector : MonoBehaviour
    {
        //
        // A component for WebSocketUnity channel
        //

        // sockets unity part (wrapped WebSocketSharp)
        public WebSocketUnity wsUnity;
        protected List<NetworkResponse> _messagesBuffer = new List<NetworkResponse>();
        protected QualeniaLog log = QualeniaLogger.GetLog("WebSocketConnector");

        // Events
        [Serializable]
        public class WebSocketUnityEvent : UnityEvent<string> {}
        public WebSocketUnityEvent onMessage;
        public UnityEvent onConnected;
        public UnityEvent onDisconnected;
        public UnityEvent onError;

        void Awake()
        {
            // No handlers are attached in this case, so wsUnity must be assigned before Awake for
            // any event to arrive here.
            if (wsUnity == null)
            {
                log.LogWarning("[Awake] " + gameObject.name + " gameobject requires [WebSocketUnity] component.");
                return;
            }

            wsUnity.onOpenEvent += OnWsOpen;
            wsUnity.onMessageEvent += OnWsMessage;
            wsUnity.onErrorEvent += OnWsError;
            wsUnity.onCloseEvent += OnWsClose;
        }

        private string _connectionUrl;

        public void Connect(string url)
        {
            _connectionUrl = url;
            StartConnection();
        }

        public void StopConnection()
        {
            // Closes and drops the current socket through WebSocketUnity.OnDisable.
            wsUnity.OnDisable();
        }

        private void StartConnection()
        {
            wsUnity.Connect(_connectionUrl);
        }

        private void OnWsOpen(object sender, EventArgs args)
        {
            log.Log("[OnWsOpen] connection opened!");
            onConnected.Invoke();
        }

        private void OnWsMessage(object sender, EventArgs e)
        {
            // The cast relies on WebSocketUnity passing its own MessageEventArgs type, not the
            // WebSocketSharp type of the same name.
            var messageEventArgs = (MessageEventArgs)e;
            log.Log("[OnWsMessage] Message: " + messageEventArgs.Data);
            onMessage.Invoke(messageEventArgs.Data);
        }

        private void OnWsError(object sender, EventArgs e)
        {
            var errorEventArgs = (ErrorEventArgs)e;
            // The exception text is logged only when an exception is present; onError is raised
            // either way.
            if ((errorEventArgs != null) && (errorEventArgs.Exception != null))
            {
                log.Log(errorEventArgs.Exception.Message + ":" + errorEventArgs.Message);
            }

            onError.Invoke();
        }

        private void OnWsClose(object sender, EventArgs e)
        {
            // Code, Reason and WasClean are the values WebSocketUnity copied from the
            // WebSocketSharp close event.
            var closeEventArgs = (CloseEventArgs)e;
            log.Log(closeEventArgs.Reason + " Code: " + closeEventArgs.Code + " WasClean: " + closeEventArgs.WasClean);
            onDisconnected.Invoke();
        }
    }
}
