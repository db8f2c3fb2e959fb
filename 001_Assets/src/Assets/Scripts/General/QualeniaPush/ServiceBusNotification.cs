using System.Collections.Generic;

    /// <summary>
    /// Holds one websocket message for DesktopClient. Payload stays null until it is assigned.
    /// </summary>
    public class ServiceBusNotification
    {
        public ServiceBusNotification()
        {
        }
        
        /// <summary>
        /// Gets or sets Message.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets PlayerId.
        /// </summary>
        public string PlayerId { get; set; }

        /// <summary>
        /// Gets or sets Payload.
        /// </summary>
        public Dictionary<string, string> Payload { get; set; }
    }
