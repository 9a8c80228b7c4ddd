// Stand-in for Unity's Interception extension (Microsoft.Practices.Unity.InterceptionExtension).
// Unity.Interception is not served for the Unity 5 container used here, so this file holds only what
// the policy-injection bridge uses: the Interception container extension, which hands each object built
// for a type to that type's default instance interceptor, and a transparent-proxy interceptor that
// forwards every call to the built object. It is not Microsoft's code and has no call handlers or policies.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Unity.Builder;
using Unity.Extension;
using Unity.Strategies;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    /// <summary>
    /// Intercepts an object that is already built, by standing a proxy in its place.
    /// </summary>
    public interface IInstanceInterceptor
    {
        /// <summary>
        /// Tells whether a proxy can stand for objects of the given type.
        /// </summary>
        bool CanIntercept(Type t);

        /// <summary>
        /// Creates the proxy of type <paramref name="t"/> that forwards its calls to <paramref name="target"/>.
        /// </summary>
        object CreateProxy(Type t, object target);
    }

    /// <summary>
    /// Intercepts a type by deriving from it.
    /// </summary>
    public interface ITypeInterceptor
    {
    }

    /// <summary>
    /// Type interceptor that overrides the virtual methods of a class.
    /// </summary>
    public class VirtualMethodInterceptor : ITypeInterceptor
    {
    }

    /// <summary>
    /// Instance interceptor whose proxies are transparent proxies of the remoting infrastructure.
    /// </summary>
    public class TransparentProxyInterceptor : RealProxy, IInstanceInterceptor
    {
        private readonly object _target;

        /// <summary>
        /// Creates the interceptor.
        /// </summary>
        public TransparentProxyInterceptor()
        {
        }

        private TransparentProxyInterceptor(Type t, object target)
            : base(t)
        {
            _target = target;
        }

        /// <summary>
        /// A transparent proxy can stand for an interface or a <see cref="MarshalByRefObject"/>.
        /// </summary>
        public bool CanIntercept(Type t)
        {
            if (t == null)
                throw new ArgumentNullException("t");

            return t.IsInterface || typeof(MarshalByRefObject).IsAssignableFrom(t);
        }

        /// <summary>
        /// Creates the transparent proxy of type <paramref name="t"/> for <paramref name="target"/>.
        /// </summary>
        public object CreateProxy(Type t, object target)
        {
            if (target == null)
                throw new ArgumentNullException("target");

            return new TransparentProxyInterceptor(t, target).GetTransparentProxy();
        }

        /// <summary>
        /// Forwards the call to the target and hands back its result, or its exception.
        /// </summary>
        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            object[] args = call.Args;
            try
            {
                object result = call.MethodBase.Invoke(_target, args);
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException e)
            {
                return new ReturnMessage(e.InnerException, call);
            }
        }
    }

    /// <summary>
    /// Container extension that hands the objects built for a type to that type's default interceptor.
    /// </summary>
    public class Interception : UnityContainerExtension
    {
        private readonly ConcurrentDictionary<Type, IInstanceInterceptor> _interceptors =
            new ConcurrentDictionary<Type, IInstanceInterceptor>();

        /// <summary>
        /// Sets the interceptor of every object built for <paramref name="typeToIntercept"/>.
        /// </summary>
        public void SetDefaultInterceptorFor(Type typeToIntercept, IInstanceInterceptor interceptor)
        {
            if (typeToIntercept == null)
                throw new ArgumentNullException("typeToIntercept");
            if (interceptor == null)
                throw new ArgumentNullException("interceptor");

            _interceptors[typeToIntercept] = interceptor;
        }

        protected override void Initialize()
        {
            Context.Strategies.Add(new InstanceInterceptionStrategy(this), UnityBuildStage.PostInitialization);
        }

        private class InstanceInterceptionStrategy : BuilderStrategy
        {
            private readonly Interception _extension;

            public InstanceInterceptionStrategy(Interception extension)
            {
                _extension = extension;
            }

            public override void PostBuildUp(ref BuilderContext context)
            {
                IInstanceInterceptor interceptor;
                Type type = context.RegistrationType;
                if (context.Existing != null
                    && _extension._interceptors.TryGetValue(type, out interceptor)
                    && interceptor.CanIntercept(type))
                {
                    context.Existing = interceptor.CreateProxy(type, context.Existing);
                }
            }
        }
    }
}
