/*
 * Hooks WCF client endpoints into one process-wide message inspector. Only the client-side hook
 * does any work; the binding, dispatch and validation hooks are empty, so attaching this behavior
 * to a service endpoint changes nothing.
 */
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace BrareRex
{
    /// <summary>
    /// Adds the shared cookie inspector to every client endpoint it is attached to.
    /// </summary>
    public class CookieManagerEndpointBehavior : IEndpointBehavior
    {
        #region IEndpointBehavior Members

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Every endpoint gets the same Instance, so whatever that inspector holds, such as the
            // BaseUrl the tests set, is shared by all clients in the process.
            clientRuntime.MessageInspectors.Add(CookieManagerMessageInspector.Instance);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        #endregion
    }
}
