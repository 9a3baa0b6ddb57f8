// The host's part, and no more: hands the plug-in the host's services, starts its modules, drives the card.
// Usage: Example <machine.json> [ad:<channel>] [da:<channel>=<volts>] ...
using System.Globalization;
using System.Reflection;
using BRAVANIA.Core.Abstractions;
using BRAVANIA.Machine.Configuration;
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Plugin.SDK;
using BRAVANIA.Plugin.SDK.Registration;
using Microsoft.Extensions.DependencyInjection;
using Plugin.Motion.Adlink;
using Prism.Ioc;
using Prism.Modularity;

// The container takes the host's own services first, then each module's registrations, and the
// factory is resolved from it after both module phases have run.
var container = new ContainerExtension();
var host = new ServiceCollection();
// The first argument must be the path of the machine definition JSON; if it is missing, args[0]
// throws before any module loads.
host.AddSingleton<IActiveMachineDefinition>(new ActiveMachineDefinition(new MachineDefinition(File.ReadAllText(args[0]))));
host.AddSingleton<ILogService, ConsoleLogService>();
container.Populate(host);

// Each type in the plug-in assembly that carries AutoRegister is created through its parameterless
// constructor and cast to IModule.
var modules = typeof(AdlinkModule).Assembly.GetTypes()
    .Where(t => t.GetCustomAttribute<AutoRegisterAttribute>() is not null)
    .Select(t => (IModule)Activator.CreateInstance(t)!)
    .ToList();
// Every module registers its types before any module's OnInitialized runs, so an initializer can
// resolve types that another module registered.
modules.ForEach(m => m.RegisterTypes(container));
modules.ForEach(m => m.OnInitialized(container));

var factory = (IMotionCardFactory)container.Resolve(typeof(IMotionCardFactory));
Console.WriteLine($"Factory: {factory.Brand} {factory.CardType} ({factory.DisplayName})");

// The card is disposed when the program ends.
using var card = factory.CreateCard();
card.Name = "Dask0";
// Initialize returns the driver's raw code, and the card's ErrorMapper turns it into a
// MotionErrorCode for display.
int rc = card.Initialize();
Console.WriteLine($"Initialize: {rc} ({card.ErrorMapper.Map(rc)}), {card.AdCount} AD / {card.DaCount} DA channels");

foreach (var arg in args.Skip(1))
{
    // For example, "da:3=2.5" gives ["da", "3", "2.5"] and "ad:33" gives ["ad", "33"].
    var parts = arg.Split(':', '=');
    int channel = int.Parse(parts[1]);
    double volts;
    // Any prefix other than "ad" is handled as a DA write, so such an argument needs an "=volts"
    // part or parts[2] throws.
    if (parts[0] == "ad")
    {
        rc = card.GetAd(channel, out volts);
        Console.WriteLine($"AD {channel}: {rc}, {volts} V");
    }
    else
    {
        // The voltage is parsed with the invariant culture, so "2.5" reads the same in every
        // locale.
        rc = card.SetDa(channel, double.Parse(parts[2], CultureInfo.InvariantCulture));
        // The output value is read back after the write, so the printed value is what the card
        // reports and not the requested value.
        card.GetDa(channel, out volts);
        Console.WriteLine($"DA {channel}: {rc}, read back {volts} V");
    }
}

sealed class ConsoleLogService : ILogService
{
    public void Info(string message) => Console.WriteLine($"[INFO] {message}");
    public void Warn(string message) => Console.WriteLine($"[WARN] {message}");
    public void Error(string message) => Console.WriteLine($"[ERROR] {message}");
}
