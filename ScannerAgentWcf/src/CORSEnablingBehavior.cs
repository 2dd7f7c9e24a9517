using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace ScannerAgentWcfLib
{
    /// <summary>
    /// Lets the bank's web page, served from another origin, call the agent: every reply carries
    /// the CORS headers.
    /// </summary>
    public class CORSEnablingBehavior : IEndpointBehavior, IDispatchMessageInspector
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Registering itself as a message inspector is what makes BeforeSendReply run for
            // every reply on this endpoint; the other behavior methods have nothing to do.
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object AfterReceiveRequest(ref Message request, System.ServiceModel.IClientChannel channel, System.ServiceModel.InstanceContext instanceContext)
        {
            // Nothing is carried from request to reply, so correlationState is always null.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (reply == null) return;
            HttpResponseMessageProperty property;
            // Reuse the HTTP property that the runtime already set, so its status code and headers
            // stay.
            if (reply.Properties.TryGetValue(HttpResponseMessageProperty.Name, out object value))
            {
                property = (HttpResponseMessageProperty)value;
            }
            else
            {
                property = new HttpResponseMessageProperty();
                reply.Properties.Add(HttpResponseMessageProperty.Name, property);
            }
            // Any origin may call; the methods and the header cover a JSON POST and its preflight.
            property.Headers.Add("Access-Control-Allow-Origin", "*");
            property.Headers.Add("Access-Control-Allow-Methods", "POST, OPTIONS");
            property.Headers.Add("Access-Control-Allow-Headers", "Content-Type");
        }
    }
}
