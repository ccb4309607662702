/*
 * Base page that, from construction on, polls the INetworkConnection service every second and
 * hands the result to HandleInternetStatus, which subclasses override.
 */
using System;
using Xamarin.Forms;

namespace Receiving
{
    public class NetworkStatus : ContentPage
    {
       
        public NetworkStatus()
        {
            MaintainInternetStatus();
        }

        protected virtual void HandleInternetStatus(bool internetConnected)
        {
           
        }

        public void MaintainInternetStatus()
        {
            
                Device.StartTimer(new TimeSpan(0, 0, 1), () =>
                {
                    HandleInternetStatus(DependencyService.Get<INetworkConnection>().InternetConnectionValid());
                    // Returning true keeps the timer repeating, so polling never stops.
                    return true;
                });
        }
    }
}
