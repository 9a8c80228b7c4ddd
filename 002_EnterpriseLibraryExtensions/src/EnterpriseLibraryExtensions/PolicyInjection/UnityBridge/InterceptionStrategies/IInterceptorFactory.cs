/*
 * Contract for choosing, per type, the instance and type interceptors used for policy injection.
 */
using System;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace EnterpriseLibraryExtensions.PolicyInjection.UnityBridge.InterceptionStrategies
{
    internal interface IInterceptorFactory
    {
        IInstanceInterceptor GetInstanceInterceptor(Type type);

        ITypeInterceptor GetTypeInterceptor(Type type);
    }
}
