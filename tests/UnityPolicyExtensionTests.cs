/*
 * Checks the container built by UnityPolicyExtension. An interface registered to a class, named or
 * unnamed, resolves to a transparent proxy that forwards calls to the built object. A class
 * registered as itself resolves to the plain object.
 */
using System;
using System.Runtime.Remoting;
using EnterpriseLibraryExtensions.PolicyInjection.UnityBridge;
using Unity;
using Xunit;

namespace EnterpriseLibraryExtensions.Tests
{
	public interface IGreeter
	{
		string Greet(string name);
	}

	public class Greeter : IGreeter
	{
		public string Greet(string name)
		{
			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			return "Hello " + name;
		}
	}

	public class UnityPolicyExtensionTests
	{
		[Fact]
		public void RegisteredInterfacesResolveToTransparentProxiesAndPlainClassesAsTheyAre()
		{
			IUnityContainer container = UnityPolicyExtension.CreateUnityContainer();
			container.RegisterType<IGreeter, Greeter>();
			container.RegisterType<IGreeter, Greeter>("named");

			var greeter = container.Resolve<IGreeter>();
			var named = container.Resolve<IGreeter>("named");
			IUnityContainer plainContainer = UnityPolicyExtension.CreateUnityContainer();
			plainContainer.RegisterType<Greeter>();
			var plain = plainContainer.Resolve<Greeter>();

			Assert.True(RemotingServices.IsTransparentProxy(greeter));
			Assert.True(RemotingServices.IsTransparentProxy(named));
			Assert.Equal("Hello proxy", greeter.Greet("proxy"));
			// Greeter's ArgumentNullException reaches the caller through the proxy as itself, not
			// wrapped in a TargetInvocationException.
			Assert.Throws<ArgumentNullException>(() => named.Greet(null));
			Assert.False(RemotingServices.IsTransparentProxy(plain));
			Assert.IsType<Greeter>(plain);
		}
	}
}
