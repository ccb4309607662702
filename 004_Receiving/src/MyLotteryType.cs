/*
 * Five lottery operation kinds: receiving, return, count, activate and sale.
 */
namespace Receiving
{
    public enum MyLotteryType
    {
        Receiving,
        Return,
        Count,
        Activate,
        Sale
    }
}
