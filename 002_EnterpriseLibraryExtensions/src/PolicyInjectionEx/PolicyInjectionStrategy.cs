using System;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.PolicyInjection.Configuration;
using Microsoft.Practices.ObjectBuilder2;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace PolicyInjectionEx

{
    /// <summary>
    /// This is a custom Build Strategy for handling Transparent Proxies.
    /// </summary>
    internal class PolicyInjectionStrategy : IBuilderStrategy
    {
        /// <summary>
        /// One interceptor instance is shared by every strategy and every intercepted type.
        /// </summary>
        private static readonly TransparentProxyInterceptor Injector = new TransparentProxyInterceptor();

        private readonly IUnityContainer _container = new UnityContainer();

        /// <summary>
        /// Creates a Policy to build Transparent Proxies from simple classes.
        /// </summary>
        public PolicyInjectionStrategy()
        {
            _container = new UnityContainer();
            // Interception must be added before ConfigureContainer and before PostBuildUp calls
            // Configure<Interception>().
            _container.AddNewExtension<Interception>();

            var config = ConfigurationSourceFactory.Create();
            var configurator = (PolicyInjectionSettings)config.GetSection("policyInjection");
            // Without a "policyInjection" section no policies are loaded, and objects are still
            // passed through the inner container.
            if (configurator != null)
            {
                configurator.ConfigureContainer(_container, config);
            }
        }

        #region IBuilderStrategy Members

        /// <summary>
        /// Called during the building up of an object.
        /// </summary>
        /// <param name="context">The build up context.</param>
        public void PostBuildUp(IBuilderContext context)
        {
            // Assumes the build key is a NamedTypeBuildKey; any other key type throws
            // InvalidCastException.
            var key = (NamedTypeBuildKey)context.OriginalBuildKey;
            _container.Configure<Interception>().SetDefaultInterceptorFor(key.Type, Injector);
            // The inner container may return a proxy rather than the same instance; storing it
            // makes the caller receive the proxy.
            object existing = _container.BuildUp(key.Type, context.Existing);
            context.Existing = existing;
        }

        /// <summary>
        /// Called during the tear down of an object.
        /// </summary>
        /// <param name="context">The build up context.</param>
        public void PostTearDown(IBuilderContext context)
        {
        }

        /// <summary>
        /// Called when an object is to be built.
        /// </summary>
        /// <param name="context">The build up context.</param>
        public void PreBuildUp(IBuilderContext context)
        {
        }

        /// <summary>
        /// Called when an object is to be torn down.
        /// </summary>
        /// <param name="context">The build up context.</param>
        public void PreTearDown(IBuilderContext context)
        {
        }

        #endregion
    }
}
