/*
 * Holds a shared sentinel constant equal to uint.MaxValue, 4294967295.
 */
namespace GameEngineLib
{
    public class SharedConstants
    {
        public const uint NoTimeValue = 4294967295u;
    }
}
