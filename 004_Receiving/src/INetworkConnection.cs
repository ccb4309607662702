/*
 * Contract with a single check of whether the internet connection is valid.
 */
namespace Receiving
{
    public interface INetworkConnection
    {
        bool InternetConnectionValid();
    }
}
