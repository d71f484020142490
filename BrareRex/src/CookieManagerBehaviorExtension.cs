/*
 * Lets CookieManagerEndpointBehavior be named in WCF configuration; each time WCF asks,
 * CreateBehavior returns a new instance.
 */
using System.ServiceModel.Configuration;

namespace BrareRex
{
    public class CookieManagerBehaviorExtension : BehaviorExtensionElement
    {
        public override System.Type BehaviorType
        {
            get
            {
                return typeof(CookieManagerEndpointBehavior);
            }
        }

        protected override object CreateBehavior()
        {
            return new CookieManagerEndpointBehavior();
        }
    }
}
