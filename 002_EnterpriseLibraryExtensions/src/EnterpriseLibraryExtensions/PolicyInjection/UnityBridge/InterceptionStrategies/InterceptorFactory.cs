/*
 * Picks interceptors by type: any non-null type gets one shared transparent proxy instance
 * interceptor, and only abstract classes get a virtual method type interceptor.
 */
using System;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace EnterpriseLibraryExtensions.PolicyInjection.UnityBridge.InterceptionStrategies
{
    internal class InterceptorFactory : IInterceptorFactory
    {
        /// <summary>
        /// Created once and returned to every caller, so all instance interception shares this
        /// object.
        /// </summary>
        private static readonly TransparentProxyInterceptor DefaultInjector
            = new TransparentProxyInterceptor();

        public IInstanceInterceptor GetInstanceInterceptor(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            return DefaultInjector;
        }

        public ITypeInterceptor GetTypeInterceptor(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            if (type.IsAbstract && !type.IsInterface)
                return new VirtualMethodInterceptor();

            // Interfaces and concrete classes get null, so no type interceptor is offered for
            // them.
            return null;
        }
    }
}
