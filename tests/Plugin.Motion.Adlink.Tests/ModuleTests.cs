/*
 * Joins AdlinkModule to a container the same way the example program does, but with the one module
 * created directly. Host returns the container and Factory returns the resolved factory, and
 * CardTests also uses both. The tests check the single factory registration, the channel counts
 * taken from the AdlinkDask section, and the error mapping.
 */
using BRAVANIA.Machine.Configuration;
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Motion.Enums;
using BRAVANIA.Plugin.SDK;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Motion.Adlink;
using Prism.Ioc;
using Xunit;

namespace Plugin.Motion.Adlink.Tests;

public class ModuleTests
{
    /// <summary>Joins the module as the host does, with the given machine definition.</summary>
    internal static IContainerExtension Host(string definitionJson)
    {
        var container = new ContainerExtension();
        var host = new ServiceCollection();
        host.AddSingleton<IActiveMachineDefinition>(new ActiveMachineDefinition(new MachineDefinition(definitionJson)));
        // The machine definition has to be in the container before RegisterTypes, because the
        // module's registrations can depend on it.
        container.Populate(host);
        var module = new AdlinkModule();
        module.RegisterTypes(container);
        // Both module phases run in host order: RegisterTypes, then OnInitialized.
        module.OnInitialized(container);
        return container;
    }

    /// <summary>
    /// Each call builds a new container, so factories from separate calls share no instances.
    /// </summary>
    internal static IMotionCardFactory Factory(string definitionJson)
        => (IMotionCardFactory)Host(definitionJson).Resolve(typeof(IMotionCardFactory));

    [Fact]
    public void Module_registers_the_adlink_factory_as_one_singleton()
    {
        var container = Host("{}");
        var factory = (IMotionCardFactory)container.Resolve(typeof(IMotionCardFactory));

        Assert.Equal("AdlinkDask", factory.CardType);
        // A second Resolve returns the same instance, which shows the factory is a singleton.
        Assert.Same(factory, container.Resolve(typeof(IMotionCardFactory)));
    }

    [Fact]
    public void CreateCard_takes_its_channels_from_the_AdlinkDask_section()
    {
        // 2 AI cards at 32 channels each give 64 AD channels, and 1 AO card at 4 channels gives 4
        // DA channels.
        var card = Factory("""{ "AdlinkDask": { "AiCardCount": 2, "AoCardCount": 1, "AoChannelsPerCard": 4 } }""").CreateCard();

        Assert.Equal(64, card.AdCount);
        Assert.Equal(4, card.DaCount);
        // Without an AdlinkDask section, the factory still resolves, but CreateCard throws
        // ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => Factory("""{ "Other": {} }""").CreateCard());
    }

    [Fact]
    public void ErrorMapper_maps_zero_to_success_and_a_driver_error_to_unknown()
    {
        // An empty section is enough to create a card, because every key keeps its default.
        var mapper = Factory("""{ "AdlinkDask": {} }""").CreateCard().ErrorMapper;

        Assert.Equal(MotionErrorCode.Success, mapper.Map(0));
        // A nonzero driver code such as -3 has no specific mapping and comes back as Unknown.
        Assert.Equal(MotionErrorCode.Unknown, mapper.Map(-3));
    }
}
