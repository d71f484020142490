/*
 * Holds one process-wide CookieContainer, shared between the HttpClient used for login and WCF
 * requests. Before each outgoing SOAP message it copies that container's cookies for the address
 * given through BaseUrl into the Cookie header. Replies are not inspected, so cookies set by SOAP
 * responses never enter the container.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.Net;

namespace BrareRex
{
    public class CookieManagerMessageInspector : IClientMessageInspector
    {
        private static CookieManagerMessageInspector instance;

        private CookieContainer sharedCookieContainer;
        private Uri sharedUri;

        /// <summary>
        /// Private, so all callers reach the same container through Instance.
        /// </summary>
        private CookieManagerMessageInspector()
        {
            this.sharedCookieContainer = new CookieContainer();
        }

        public string BaseUrl
        {
            set
            {
                // Must be set before any request goes out, because GetCookieHeader throws on a
                // null Uri; an invalid URL string throws UriFormatException here.
                this.sharedUri = new Uri(value);
            }
        }

        public CookieContainer SharedCookieContainer
        {
            get
            {
                return this.sharedCookieContainer;
            }
        }

        public static CookieManagerMessageInspector Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CookieManagerMessageInspector();
                }
                return instance;
            }
        }

        #region IClientMessageInspector Members

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        /// <summary>
        /// Adds an HTTP request property when the message has none, then appends the cookies
        /// matching sharedUri; returning null means AfterReceiveReply gets no correlation state.
        /// </summary>
        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            if (!request.Properties.ContainsKey(HttpRequestMessageProperty.Name))
            {
                request.Properties.Add(HttpRequestMessageProperty.Name, new HttpRequestMessageProperty());
            }
            ((HttpRequestMessageProperty)request.Properties[HttpRequestMessageProperty.Name]).Headers.Add(HttpRequestHeader.Cookie, SharedCookieContainer.GetCookieHeader(sharedUri));
            return null;
        }

        #endregion
    }
}
