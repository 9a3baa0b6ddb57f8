/*
 * P/Invoke declarations for PCI-Dask.dll, limited to card registration and release plus
 * single-channel voltage read and write. Each call returns a short status. AdlinkDaskCard treats a
 * negative Register_Card result and a nonzero read or write result as failure.
 */
using System.Runtime.InteropServices;

namespace Plugin.Motion.Adlink.SDK
{
    /// <summary>
    /// 凌华 PCI-Dask 绑定的精简版。
    /// 仅暴露业务所需的 AD/DA API。
    /// </summary>
    internal static class PciDask
    {
        /// <summary>
        /// DllImport loads the library on the first call, so a missing DLL surfaces then as
        /// DllNotFoundException.
        /// </summary>
        private const string DllName = "PCI-Dask.dll";

        // 常用卡类型编码
        public const ushort PCI_6208V = 1;
        /// <summary>
        /// These constants are the defaults in AdlinkDaskOptions for the AI and AO card types.
        /// </summary>
        public const ushort PCI_9114DG = 24;

        /// <summary>
        /// Default AiRangeCode in AdlinkDaskOptions.
        /// </summary>
        public const ushort AD_B_10_V = 1;

        [DllImport(DllName)]
        public static extern short Register_Card(ushort cardType, ushort cardNum);

        [DllImport(DllName)]
        public static extern short Release_Card(ushort cardNumber);

        /// <summary>
        /// The library fills voltage as an out parameter.
        /// </summary>
        [DllImport(DllName)]
        public static extern short AI_VReadChannel(ushort cardNumber, ushort channel, ushort adRange, out double voltage);

        [DllImport(DllName)]
        public static extern short AO_VWriteChannel(ushort cardNumber, ushort channel, double voltage);
    }
}
