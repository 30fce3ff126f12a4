/*
 * Opens a SignalR client to the LMSWSHub hub at the address in
 * MainActivity.SignalRConnectionString and turns six messages from the server into .NET events
 * that screens can subscribe to. The constructor creates the connection and proxy and registers
 * every handler, and each handler passes its single string payload on to the matching event. The
 * connection is not started here, so messages arrive only after a caller starts hubConnection, and
 * the handlers have to be registered before that, as the constructor does.
 */
using System.Net.Http;
using Microsoft.AspNet.SignalR.Client;
using Newtonsoft.Json;

namespace LMSMobile.Classes
{
    public class SignalRBase
    {
        public HubConnection hubConnection;
        public IHubProxy LMSHubProxy;

        /// <summary>
        /// All six delegates have the same shape, a single string, which matches the string payload
        /// registered for each hub message.
        /// </summary>
        public delegate void RowTaskEventHandler(string task);
        public delegate void ContainerTaskEventHandler(string task);
        public delegate void ContainerFaceLiftEventHandler(string task);
        public delegate void LogDispatchEventHandler(string task);
        public delegate void LiftEventHandler(string task);
        public delegate void LotEventHandler(string task);

        public event RowTaskEventHandler RowTaskEvent;
        public event ContainerTaskEventHandler ContainerTaskEvent;
        public event ContainerFaceLiftEventHandler ContainerFaceLiftEvent;
        public event LogDispatchEventHandler LogDispatchEvent;
        public event LiftEventHandler LiftEvent;
        public event LotEventHandler LotEvent;

        public SignalRBase()
        {
            hubConnection = new HubConnection(MainActivity.SignalRConnectionString);
            LMSHubProxy = hubConnection.CreateHubProxy("LMSWSHub");

            // Hub method names are matched as strings and do not follow the event names:
            // updateTask raises RowTaskEvent and logDispatched raises LogDispatchEvent.
            LMSHubProxy.On<string>("updateTask", UpdateTask);

            LMSHubProxy.On<string>("updateContainerTask", UpdateContainerTask);

            LMSHubProxy.On<string>("containerFaceLift", ContainerFaceLift);

            LMSHubProxy.On<string>("updateLift", UpdateLift);

            LMSHubProxy.On<string>("logDispatched", LogDispatched);

            LMSHubProxy.On<string>("updateLot", UpdateLot);
        }

        public void UpdateTask(string data)
        {
            // Raised only when a listener has subscribed, so a message arriving before any listener
            // subscribes is dropped. The same applies to
            // every handler below.
            this.RowTaskEvent?.Invoke(data);
        }

        public void UpdateContainerTask(string data)
        {
            this.ContainerTaskEvent?.Invoke(data);
        }

        public void ContainerFaceLift(string data)
        {
            this.ContainerFaceLiftEvent?.Invoke(data);
        }

        public void UpdateLift(string data)
        {
            this.LiftEvent?.Invoke(data);
        }

        public void LogDispatched(string data)
        {
            this.LogDispatchEvent?.Invoke(data);
        }

        public void UpdateLot(string data)
        {
            this.LotEvent?.Invoke(data);
        }
    }
}
