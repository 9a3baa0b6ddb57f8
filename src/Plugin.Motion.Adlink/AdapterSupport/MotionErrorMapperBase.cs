/*
 * Default error translation maps raw code 0 to Success and every other code to Unknown. ToResult
 * bundles the mapped code, the raw code and an optional message into a MotionResult, and
 * subclasses can override Vendor and Map.
 */
using BRAVANIA.Motion.Abstractions;
using BRAVANIA.Motion.Enums;
using BRAVANIA.Motion.Models;

namespace BRAVANIA.Motion.AdapterSupport
{
    /// <summary>
    /// 通用运动错误码翻译基类
    /// </summary>
    internal class MotionErrorMapperBase : IMotionErrorMapper
    {
        public virtual string Vendor => "Default";

        public virtual MotionErrorCode Map(int rawCode)
        {
            if (rawCode == 0)
                return MotionErrorCode.Success;

            return MotionErrorCode.Unknown;
        }

        /// <summary>
        /// 便捷方法：直接转换 raw code 为 MotionResult
        /// </summary>
        public MotionResult ToResult(int rawCode, string message = null)
        {
            // Map is virtual, so ToResult uses a subclass's translation.
            var code = Map(rawCode);
            return new MotionResult(code, rawCode, message);
        }
    }
}
