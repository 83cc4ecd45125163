// Whether this machine has a working network connection, and the "ConnectivityChanged" topic when that changes.
using System;
using System.Net.NetworkInformation;
using Microsoft.Practices.CompositeUI.EventBroker;

namespace FTM.Connectivity
{
    /// <summary>
    /// Unknown is returned only when the network query throws; it is never published through the
    /// ConnectivityChanged event.
    /// </summary>
    public enum ConnectionState
    {
        Unknown,
        Connected,
        Disconnected
    }

    public class ConnectionStateChangedEventArgs : EventArgs
    {
        public ConnectionStateChangedEventArgs(ConnectionState currentState)
        {
            CurrentState = currentState;
        }

        public ConnectionState CurrentState { get; }
    }

    public interface IConnectionManager
    {
        ConnectionState ConnectionState { get; }
    }

    /// <summary>
    /// The constructor subscribes to the static NetworkChange event, so the framework keeps this
    /// instance reachable and keeps calling it until Dispose removes the handler.
    /// </summary>
    public class ConnectionManager : IConnectionManager, IDisposable
    {
        public ConnectionManager()
        {
            NetworkChange.NetworkAvailabilityChanged += OnAvailabilityChanged;
        }

        /// <summary>
        /// The event broker publishes each raise of this event under the global
        /// "ConnectivityChanged" topic, so subscribers anywhere in the application receive it.
        /// </summary>
        [EventPublication("ConnectivityChanged", PublicationScope.Global)]
        public event EventHandler<ConnectionStateChangedEventArgs> ConnectivityChanged;

        public ConnectionState ConnectionState
        {
            // Nothing is cached: each read queries the operating system afresh, so two reads can
            // differ.
            get
            {
                try
                {
                    return NetworkInterface.GetIsNetworkAvailable() ? ConnectionState.Connected : ConnectionState.Disconnected;
                }
                catch (NetworkInformationException)
                {
                    return ConnectionState.Unknown;
                }
            }
        }

        public void Dispose() => NetworkChange.NetworkAvailabilityChanged -= OnAvailabilityChanged;

        private void OnAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            // The new state comes from the notification's own IsAvailable flag rather than from
            // re-reading ConnectionState, so only Connected or Disconnected is ever sent.
            ConnectivityChanged?.Invoke(this, new ConnectionStateChangedEventArgs(e.IsAvailable ? ConnectionState.Connected : ConnectionState.Disconnected));
        }
    }
}
