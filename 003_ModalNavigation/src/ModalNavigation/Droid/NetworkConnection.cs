/*
 * Reports whether the device has a connected network for the shared INetworkConnection service,
 * using Android's ConnectivityManager.
 */
using Android.App;
using Android.Net;
using Android.OS;
using Receiving;
using Xamarin.Forms;
[assembly: Xamarin.Forms.Dependency(typeof(ModalNavigation.Droid.NetworkConnection))]

namespace ModalNavigation.Droid
{
    public class NetworkConnection : INetworkConnection
    {
        public bool InternetConnectionValid()
        {
            ConnectivityManager connectivityManager = (ConnectivityManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.ConnectivityService);
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            // Having no active network at all counts as offline; otherwise the active network's
            // IsConnected state is returned.
            if (activeConnection == null)
            {
                return false;
            }
            return activeConnection.IsConnected;
        }
    }
}
