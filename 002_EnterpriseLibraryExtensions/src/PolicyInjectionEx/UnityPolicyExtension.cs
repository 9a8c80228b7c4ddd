/*
 * Adds a build strategy so that objects built by a Unity container are rebuilt through a second,
 * interception-enabled container using a transparent-proxy interceptor; CreateUnityContainer
 * returns a container with this already added.
 */
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.ObjectBuilder;

namespace PolicyInjectionEx
{
    public class UnityPolicyExtension : UnityContainerExtension
    {
        /// <summary>
        /// Create a Policy-Injection enabled container.
        /// </summary>
        public static IUnityContainer CreateUnityContainer()
        {
            IUnityContainer retval = new UnityContainer();
            retval.AddNewExtension<UnityPolicyExtension>();
            return retval;
        }

        /// <summary>
        /// Initialization.
        /// </summary>
        protected override void Initialize()
        {
            // At PostInitialization the object already exists in context.Existing, so PostBuildUp
            // can replace it with the intercepted instance.
            Context.Strategies.AddNew<PolicyInjectionStrategy>(UnityBuildStage.PostInitialization);
        }
    }
}
