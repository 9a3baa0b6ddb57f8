/*
 * Copies hardware readings from an IMotionCard into the AxisState objects in its Axes list.
 * RefreshAll covers every axis with Parallel.For, and the public RefreshOne checks a single index
 * first. Both then call the private per-axis routine, which queries position, speed, servo, status
 * and done flags. Each field is written only when its getter returns 0.
 */
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Motion.Models;
using BRAVANIA.Motion.Enums;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BRAVANIA.Motion.AdapterSupport
{
    /// <summary>
    /// 通用卡片状态刷新助手
    /// </summary>
    internal static class MotionCardStateRefresher
    {
        /// <summary>
        /// 批量刷新所有轴状态
        /// </summary>
        public static void RefreshAll(IMotionCard card)
        {
            ArgumentNullException.ThrowIfNull(card);

            // An uninitialized card, or one reporting no axes, leaves all states untouched.
            if (!card.IsInitialized || card.AxisCount <= 0)
                return;

            var axes = card.Axes;
            var normalizer = card as IAxisStatusNormalizer;
            // The smaller of the reported count and the list length keeps indices inside Axes;
            // e.g. AxisCount 8 with 6 entries refreshes axes 0 to 5.
            var axisCount = Math.Min(card.AxisCount, axes.Count);

            // Axes are refreshed on pool threads, so the card's getters may run in parallel for
            // different axes.
            Parallel.For(0, axisCount, axisNo =>
            {
                RefreshOne(card, axes, normalizer, axisNo);
            });
        }

        /// <summary>
        /// 刷新单轴状态
        /// </summary>
        public static void RefreshOne(IMotionCard card, int axisNo)
        {
            ArgumentNullException.ThrowIfNull(card);

            if (!card.IsInitialized || axisNo < 0 || axisNo >= card.AxisCount)
                return;

            var axes = card.Axes;
            if (axisNo >= axes.Count)
                return;

            RefreshOne(
                card,
                axes,
                card as IAxisStatusNormalizer,
                axisNo);
        }

        private static void RefreshOne(
            IMotionCard card,
            IReadOnlyList<IAxis> axes,
            IAxisStatusNormalizer normalizer,
            int axisNo)
        {
            // Entries that are not AxisState are skipped.
            if (axes[axisNo] is not AxisState state)
                return;

            // A nonzero return keeps the previous value.
            if (card.GetPosition(axisNo, out double pos) == 0)
                state.PositionMm = pos;

            if (card.GetSpeed(axisNo, out double spd) == 0)
                state.SpeedMmPerSec = spd;

            if (card.GetServo(axisNo, out int servoStatus) == 0)
                state.IsServoOn = servoStatus != 0;

            if (card.GetAxisStatus(axisNo, out int rawStatus) == 0)
            {
                // A card that implements IAxisStatusNormalizer translates its raw code first;
                // otherwise the raw integer is cast directly.
                state.Status = normalizer is not null
                    ? (MotionStatus)normalizer.NormalizeAxisStatus(axisNo, rawStatus)
                    : (MotionStatus)rawStatus;
            }

            if (card.GetAxisDone(axisNo, out int rawDone) == 0)
                state.IsMoving = rawDone == 0;
        }
    }
}
