/*
 * Analog I/O driver exposed through IMotionCard. Initialize registers AiCardCount input cards and
 * AoCardCount output cards with PCI-Dask and keeps the returned handles in order, so a flat
 * channel number splits into a card index and an in-card channel. GetAd reads voltage from
 * hardware. SetDa writes and, on success, caches the value, and GetDa answers from that cache. One
 * lock serializes the library calls, the handle lists and the cache, and Close releases the
 * handles and clears the cache. Digital, axis and motion members do nothing or return -1.
 */
using Plugin.Motion.Adlink.Models;
using Plugin.Motion.Adlink.SDK;

using BRAVANIA.Core.Abstractions;
using BRAVANIA.Motion.AdapterSupport;
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Motion.Models;

using System;
using System.Collections.Generic;

namespace Plugin.Motion.Adlink.Drivers
{
    /// <summary>
    /// 凌华 PCI-Dask 模拟量卡复用 IMotionCard。
    /// DI/DO/Axes 为空。
    /// </summary>
    public sealed class AdlinkDaskCard : IMotionCard
    {
        private readonly ILogService? _logger;
        private readonly AdlinkDaskOptions _options;
        /// <summary>
        /// Becomes true only after every card has registered; read and written under _sdkLock.
        /// </summary>
        private bool _initialized;
        /// <summary>
        /// Handles from Register_Card, stored in card order; list position is the card index used
        /// for channel splitting.
        /// </summary>
        private readonly List<ushort> _aiCardIds = new();
        private readonly List<ushort> _aoCardIds = new();
        /// <summary>
        /// Guards every PciDask call, both handle lists and the DA cache.
        /// </summary>
        private readonly object _sdkLock = new();

        public string Key { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// With the default mapper, only 0 becomes Success and everything else becomes Unknown.
        /// </summary>
        public IMotionErrorMapper ErrorMapper { get; } = new MotionErrorMapperBase();

        public AdlinkDaskCard(int cardId, AdlinkDaskOptions options, ILogService? logger = null)
        {
            // Options are required because channel counts and SDK codes all come from them.
            _options = options ?? throw new ArgumentNullException(nameof(options));
            _logger = logger;
            CardId = cardId;
        }

        public int CardId { get; }
        public bool IsInitialized => _initialized;
        public int AxisCount => 0;
        public int DiCount => 0;
        public int DoCount => 0;
        /// <summary>
        /// A flat channel space; e.g. 2 cards × 32 channels gives channels 0 to 63.
        /// </summary>
        public int AdCount => _options.AiCardCount * _options.AiChannelsPerCard;
        public int DaCount => _options.AoCardCount * _options.AoChannelsPerCard;

        public IReadOnlyList<IAxis> Axes => Array.Empty<IAxis>();
        public IReadOnlyList<IDiPort> DiPorts => Array.Empty<IDiPort>();
        public IReadOnlyList<IDoPort> DoPorts => Array.Empty<IDoPort>();
        public IReadOnlyList<IAdPort> AdPorts => Array.Empty<IAdPort>();
        public IReadOnlyList<IDaPort> DaPorts => Array.Empty<IDaPort>();

        // 不用基类的 refresh 封装（AD/DA 没有状态刷新）
        public void RefreshAxes() { }
        /// <summary>
        /// There is no axis state to refresh, so both refresh members are empty.
        /// </summary>
        public void RefreshAxis(int axisNo) { }

        public int Initialize()
        {
            lock (_sdkLock)
            {
                // A repeat Initialize returns 0 without registering the cards again.
                if (_initialized)
                    return 0;

                // Card numbers 0 to AiCardCount−1 are registered with the AI type code; a negative
                // result is returned to the caller as the error.
                for (ushort i = 0; i < _options.AiCardCount; i++)
                {
                    short r = PciDask.Register_Card((ushort)_options.AiCardTypeCode, i);
                    if (r < 0)
                    {
                        _logger?.Error($"{Name} 注册 AI 卡 {i} 失败：{r}");
                        // Releasing what was already registered means a failed Initialize holds no
                        // handles and can be retried.
                        ReleaseAllLocked();
                        return r;
                    }
                    // A non-negative result is the handle used in later calls.
                    _aiCardIds.Add((ushort)r);
                }

                for (ushort i = 0; i < _options.AoCardCount; i++)
                {
                    short r = PciDask.Register_Card((ushort)_options.AoCardTypeCode, i);
                    if (r < 0)
                    {
                        _logger?.Error($"{Name} 注册 AO 卡 {i} 失败：{r}");
                        ReleaseAllLocked();
                        return r;
                    }
                    _aoCardIds.Add((ushort)r);
                }

                // Set only after both loops succeed.
                _initialized = true;
                _logger?.Info($"{Name} 初始化完成：AI {AdCount} 通道 / AO {DaCount} 通道");
                return 0;
            }
        }

        public int Close()
        {
            lock (_sdkLock)
            {
                // Closing an uninitialized card returns 0, so Dispose after Close is harmless.
                if (!_initialized) return 0;
                ReleaseAllLocked();
                _initialized = false;
                return 0;
            }
        }

        /// <summary>
        /// 0 while initialized, −1 before Initialize or after Close.
        /// </summary>
        public int GetStatus() => _initialized ? 0 : -1;
        public void Dispose() => Close();

        // ---------- AD ----------
        public int GetAd(int channel, out double value)
        {
            value = 0;
            if (!_initialized) return -1;
            if (channel < 0 || channel >= AdCount)
            {
                _logger?.Warn($"{Name} AD 通道越界：{channel}/{AdCount}");
                return -1;
            }

            // E.g. channel 40 with 32 channels per card gives card index 1, in-card channel 8.
            int cardIdx = Math.DivRem(channel, _options.AiChannelsPerCard, out int inCard);
            lock (_sdkLock)
            {
                // The configured range code is passed unchanged, and the library's status is
                // returned as is.
                return PciDask.AI_VReadChannel(_aiCardIds[cardIdx], (ushort)inCard, (ushort)_options.AiRangeCode, out value);
            }
        }

        // ---------- DA ----------
        // 公开 API 只保留 double，internal cache 存储 double
        private readonly Dictionary<int, double> _daCache = new();

        /// <summary>
        /// No hardware is touched: the value is the last successful write, or 0 if the channel was
        /// never written or the card was closed since.
        /// </summary>
        public int GetDa(int channel, out double value)
        {
            value = 0;
            if (!_initialized || channel < 0 || channel >= DaCount) return -1;

            lock (_sdkLock)
            {
                value = _daCache.TryGetValue(channel, out var v) ? v : 0;
            }
            return 0;
        }

        public int SetDa(int channel, double value)
        {
            if (!_initialized) return -1;
            if (channel < 0 || channel >= DaCount)
            {
                _logger?.Warn($"{Name} DA 通道越界：{channel}/{DaCount}");
                return -1;
            }

            // E.g. channel 10 with 8 channels per card gives card index 1, in-card channel 2.
            int cardIdx = Math.DivRem(channel, _options.AoChannelsPerCard, out int inCard);
            lock (_sdkLock)
            {
                // 直接传 double，不做任何转换
                short r = PciDask.AO_VWriteChannel(_aoCardIds[cardIdx], (ushort)inCard, value);
                // The cache changes only on success, so GetDa never reports a failed write.
                if (r == 0) _daCache[channel] = value;
                return r;
            }
        }

        // ---------- DI/DO/Axes/轴状态：全部 no-op ----------
        public int GetDi(int index, out int status) { status = 0; return -1; }
        /// <summary>
        /// The card has no digital ports; these calls return −1 with a zero output.
        /// </summary>
        public int GetDo(int index, out int status) { status = 0; return -1; }
        public int SetDo(int index, int value) => -1;
        public void ApplyAxisParams(IReadOnlyList<AxisParam> axisParams) { }

        /// <summary>
        /// Axis queries return −1 and zero outputs. AxisCount is 0, so MotionCardStateRefresher
        /// returns before calling them.
        /// </summary>
        public int GetPosition(int axisNo, out double position) { position = 0; return -1; }
        public int SetPosition(int axisNo, double position) => -1;
        public int GetSpeed(int axisNo, out double speed) { speed = 0; return -1; }
        public int GetAxisStatus(int axisNo, out int status) { status = 0; return -1; }
        public int GetAxisDone(int axisNo, out int status) { status = 0; return -1; }
        public int SetServo(int axisNo, int status) => -1;
        public int GetServo(int axisNo, out int status) { status = 0; return -1; }

        /// <summary>
        /// Motion commands fail with −1 and never reach hardware.
        /// </summary>
        public int AbsMove(int axisNo, double position, double startVelocity, double maxVelocity, double acceleration, double deceleration) => -1;
        public int RelMove(int axisNo, double distance, double startVelocity, double maxVelocity, double acceleration, double deceleration) => -1;
        public int JogMove(int axisNo, double startVelocity, double maxVelocity, double acceleration, double deceleration) => -1;
        public int HomeMove(int axisNo, int mode, int direction, double velocity, double acceleration, double deceleration, double offsetMm) => -1;
        public int AxisStop(int axisNo, double deceleration) => -1;
        public int AxisEStop(int axisNo, double deceleration) => -1;

        // ---------- Private ----------
        private void ReleaseAllLocked()
        {
            // Release_Card results are ignored; every handle is attempted.
            foreach (var id in _aiCardIds) PciDask.Release_Card(id);
            foreach (var id in _aoCardIds) PciDask.Release_Card(id);
            _aiCardIds.Clear();
            _aoCardIds.Clear();
            // The DA cache is cleared along with the handles, so old setpoints are not reported
            // after a new Initialize.
            _daCache.Clear();
        }
    }
}
