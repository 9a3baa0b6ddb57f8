// Stand-in for Prism (not served here): only the types that the plug-in and its example call.
// The container hands on to Microsoft.Extensions.DependencyInjection.
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Prism.Ioc
{
    /// <summary>
    /// Empty here; Prism's own declares the Register methods.
    /// </summary>
    public interface IContainerRegistry { }

    public interface IContainerProvider
    {
        object Resolve(Type type);
    }

    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
        IServiceCollection Services { get; }
    }

    /// <summary>Registrations go into <see cref="Services"/>; the first Resolve builds the provider.</summary>
    public sealed class ContainerExtension : IContainerExtension
    {
        private IServiceProvider? _provider;

        public IServiceCollection Services { get; } = new ServiceCollection();

        public object Resolve(Type type) => (_provider ??= Services.BuildServiceProvider()).GetRequiredService(type);
    }
}

namespace Prism.Modularity
{
    using Prism.Ioc;

    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
        void OnInitialized(IContainerProvider containerProvider);
    }
}
