/*
 * Builds AdlinkDaskCard instances from the "AdlinkDask" section of the MachineDefinition that
 * Capture returns once in the constructor. The display strings identify the card type to whatever
 * lists factories.
 */
using Plugin.Motion.Adlink.Drivers;
using Plugin.Motion.Adlink.Models;

using BRAVANIA.Core.Abstractions;
using BRAVANIA.Machine.Configuration;
using BRAVANIA.Motion.Abstractions;

namespace Plugin.Motion.Adlink.Services
{
    internal sealed class AdlinkDaskCardFactory : IMotionCardFactory
    {
        private readonly ILogService? _logger;
        private readonly MachineDefinition _definition;

        public AdlinkDaskCardFactory(
            IActiveMachineDefinition active,
            ILogService? logger = null)
        {
            _logger = logger;
            _definition = active.Capture();   // ctor 一次性切片
        }

        public string CardType => "AdlinkDask";
        public string Brand => "ADLINK";
        public string DisplayName => "凌华 PCIS-DASK 模拟量卡";

        /// <summary>
        /// ipAddress is unused. Each call reads the section again and returns a new card; if the
        /// section yields null, the card constructor throws ArgumentNullException.
        /// </summary>
        public IMotionCard CreateCard(int cardId = 0, string? ipAddress = null)
        {
            var options = _definition.GetSection<AdlinkDaskOptions>("AdlinkDask");
            return new AdlinkDaskCard(cardId, options, _logger);
        }
    }
}
