// Stand-in for the BRAVANIA host SDK (the host maker's, not to be had here):
// only the types and members that the plug-in, its example and its tests call.
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using Prism.Ioc;
using BRAVANIA.Motion.Enums;
using BRAVANIA.Motion.Models;

namespace BRAVANIA.Plugin.SDK
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>Copies the service descriptors into the container.</summary>
        public static void Populate(this IContainerExtension container, IServiceCollection services)
        {
            foreach (var descriptor in services)
                container.Services.Add(descriptor);
        }

        /// <summary>TService resolves to the one TImpl singleton, not a second instance.</summary>
        public static IServiceCollection AddSingletonAlias<TService, TImpl>(this IServiceCollection services)
            where TService : class
            where TImpl : class, TService
            => services.AddSingleton<TService>(sp => sp.GetRequiredService<TImpl>());
    }
}

namespace BRAVANIA.Plugin.SDK.Registration
{
    /// <summary>The mark by which the host finds a plug-in's modules.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AutoRegisterAttribute : Attribute { }
}

namespace BRAVANIA.Core.Cfg
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CfgPathAttribute(string path) : Attribute
    {
        public string Path { get; } = path;
    }
}

namespace BRAVANIA.Core.Abstractions
{
    public interface ILogService
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
    }
}

namespace BRAVANIA.Machine.Configuration
{
    /// <summary>A machine definition: JSON text whose top-level properties are its sections.</summary>
    public sealed class MachineDefinition(string json)
    {
        private readonly JsonNode? _root = JsonNode.Parse(json);

        /// <summary>Binds the named section; missing keys keep T's defaults, a missing section gives null.</summary>
        public T? GetSection<T>(string name) where T : class
            => _root?[name]?.Deserialize<T>(JsonSerializerOptions.Web);
    }

    public interface IActiveMachineDefinition
    {
        MachineDefinition Capture();
    }

    public sealed class ActiveMachineDefinition(MachineDefinition definition) : IActiveMachineDefinition
    {
        public MachineDefinition Capture() => definition;
    }
}

namespace BRAVANIA.Motion.Enums
{
    public enum MotionErrorCode { Success = 0, Unknown }

    public enum MotionStatus { }
}

namespace BRAVANIA.Motion.Models
{
    using BRAVANIA.Motion.Abstractions;

    public sealed class AxisState : IAxis
    {
        public double PositionMm { get; set; }
        public double SpeedMmPerSec { get; set; }
        public bool IsServoOn { get; set; }
        public MotionStatus Status { get; set; }
        public bool IsMoving { get; set; }
    }

    public sealed class AxisParam { }

    public sealed record MotionResult(MotionErrorCode Code, int RawCode, string? Message);
}

namespace BRAVANIA.Motion.Abstractions
{
    public interface IAxis { }
    public interface IDiPort { }
    public interface IDoPort { }
    public interface IAdPort { }
    public interface IDaPort { }

    public interface IMotionErrorMapper
    {
        MotionErrorCode Map(int rawCode);
    }

    public interface IAxisStatusNormalizer
    {
        int NormalizeAxisStatus(int axisNo, int rawStatus);
    }

    public interface IMotionCard : IDisposable
    {
        string Name { get; set; }
        IMotionErrorMapper ErrorMapper { get; }
        bool IsInitialized { get; }
        int AxisCount { get; }
        int AdCount { get; }
        int DaCount { get; }
        IReadOnlyList<IAxis> Axes { get; }

        int Initialize();
        int Close();

        int GetAd(int channel, out double value);
        int GetDa(int channel, out double value);
        int SetDa(int channel, double value);

        int GetPosition(int axisNo, out double position);
        int GetSpeed(int axisNo, out double speed);
        int GetServo(int axisNo, out int status);
        int GetAxisStatus(int axisNo, out int status);
        int GetAxisDone(int axisNo, out int status);
    }

    public interface IMotionCardFactory
    {
        string CardType { get; }
        string Brand { get; }
        string DisplayName { get; }
        IMotionCard CreateCard(int cardId = 0, string? ipAddress = null);
    }
}
