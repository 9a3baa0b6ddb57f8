/*
 * Prism module that collects registrations in a Microsoft DI ServiceCollection and then copies
 * them into the Prism container with Populate. Only the DASK card factory is registered: once as a
 * concrete singleton and once for IMotionCardFactory through AddSingletonAlias.
 */
using Plugin.Motion.Adlink.Services;

using Microsoft.Extensions.DependencyInjection;

using Prism.Ioc;
using Prism.Modularity;

using BRAVANIA.Motion.Abstractions;

using BRAVANIA.Plugin.SDK;
using BRAVANIA.Plugin.SDK.Registration;

namespace Plugin.Motion.Adlink
{
    [AutoRegister]
    public class AdlinkModule : IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // The cast to IContainerExtension throws if the registry passed in is not one.
            var services = new ServiceCollection();

            ConfigureManual(services);

            ((IContainerExtension)containerRegistry).Populate(services);
        }

        private void ConfigureManual(IServiceCollection services)
        {
            // The concrete singleton must exist before the alias that points at it.
            services.AddSingleton<AdlinkDaskCardFactory>();
            services.AddSingletonAlias<IMotionCardFactory, AdlinkDaskCardFactory>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
