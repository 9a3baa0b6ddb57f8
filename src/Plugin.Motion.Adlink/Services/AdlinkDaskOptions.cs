/*
 * Settings that describe how many analog input and output cards to register, the type and range
 * codes handed to PCI-Dask, and the channels per card. Display attributes supply localization
 * keys, groups and ordering for a settings UI, and Range sets the allowed bounds. AdlinkDaskCard
 * multiplies card count by channels per card to size its flat channel space. With the default of
 * zero cards, Initialize succeeds without registering anything, AdCount and DaCount are 0, and
 * every channel call returns −1.
 */
using Plugin.Motion.Adlink.SDK;

using BRAVANIA.Core.Cfg;

using System.ComponentModel.DataAnnotations;
namespace Plugin.Motion.Adlink.Models
{
    /// <summary>
    /// The same key the factory passes to GetSection.
    /// </summary>
    [CfgPath("AdlinkDask")]
    public sealed class AdlinkDaskOptions
    {
        /// <summary>AI 卡数量。</summary>
        [Display(Name = "AdlinkDask.Settings.AiCardCount", GroupName = "AdlinkDask.Group.AnalogIn", Order = 10)]
        [Range(0, 16)]
        public int AiCardCount { get; set; } = 0;

        /// <summary>AO 卡数量。</summary>
        [Display(Name = "AdlinkDask.Settings.AoCardCount", GroupName = "AdlinkDask.Group.AnalogOut", Order = 10)]
        [Range(0, 16)]
        public int AoCardCount { get; set; } = 0;

        /// <summary>AI 卡类型编码（PCI_9114DG=24，PCI_6208V=1 等）。</summary>
        [Display(Name = "AdlinkDask.Settings.AiCardTypeCode", GroupName = "AdlinkDask.Group.AnalogIn", Order = 20)]
        [Range(0, 999)]
        public int AiCardTypeCode { get; set; } = PciDask.PCI_9114DG;

        /// <summary>每张 AI 卡的通道数。</summary>
        [Display(Name = "AdlinkDask.Settings.AiChannelsPerCard", GroupName = "AdlinkDask.Group.AnalogIn", Order = 30)]
        [Range(1, 128)]
        public int AiChannelsPerCard { get; set; } = 32;

        /// <summary>AI 量程编码（AD_B_10_V=1）。</summary>
        [Display(Name = "AdlinkDask.Settings.AiRangeCode", GroupName = "AdlinkDask.Group.AnalogIn", Order = 40)]
        [Range(0, 99)]
        public int AiRangeCode { get; set; } = PciDask.AD_B_10_V;

        /// <summary>AO 卡类型编码。</summary>
        [Display(Name = "AdlinkDask.Settings.AoCardTypeCode", GroupName = "AdlinkDask.Group.AnalogOut", Order = 20)]
        [Range(0, 999)]
        public int AoCardTypeCode { get; set; } = PciDask.PCI_6208V;

        /// <summary>每张 AO 卡的通道数。</summary>
        [Display(Name = "AdlinkDask.Settings.AoChannelsPerCard", GroupName = "AdlinkDask.Group.AnalogOut", Order = 30)]
        [Range(1, 128)]
        public int AoChannelsPerCard { get; set; } = 8;
    }
}
