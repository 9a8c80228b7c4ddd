/*
 * Unity extension that makes each registration with a source type default to the transparent proxy
 * instance interceptor. Initialize subscribes to the Registering event, and each registration then
 * asks the shared factory for an interceptor and stores it through the Interception extension's
 * configuration.
 */
using Unity;
using Unity.Events;
using Unity.Extension;
using Microsoft.Practices.Unity.InterceptionExtension;
using EnterpriseLibraryExtensions.PolicyInjection.UnityBridge.InterceptionStrategies;

namespace EnterpriseLibraryExtensions.PolicyInjection.UnityBridge
{
    public class UnityPolicyExtension : UnityContainerExtension
    {
        private static readonly IInterceptorFactory InterceptionFactory =
           new InterceptorFactory();

        public static IUnityContainer CreateUnityContainer()
        {
            IUnityContainer container = new UnityContainer(); 
            // Interception must be added before this extension, because the registration handler
            // reaches it through Configure<Interception>().
            container.AddNewExtension<Interception>();
            container.AddNewExtension<UnityPolicyExtension>();
            return container;
        }

        protected override void Initialize()
        {
            Context.Registering += ContextRegistering;
        }

        private void ContextRegistering(
            object sender, RegisterEventArgs e)
        {
            // Registrations without a source type are left without a default interceptor.
            if (e.TypeFrom != null)
            {
                IInstanceInterceptor interceptor
                    = InterceptionFactory.GetInstanceInterceptor(e.TypeFrom);

                Context.Container.Configure<Interception>()
                    .SetDefaultInterceptorFor(e.TypeFrom, interceptor);
            }
        }  
    }
}
