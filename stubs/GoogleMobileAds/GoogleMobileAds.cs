// Stand-in for the Google Mobile Ads (AdMob) Unity plug-in, GoogleMobileAds.Api (not the SDK):
// no ad is ever loaded. LoadAd answers at once with OnAdFailedToLoad, IsLoaded is false, and since
// nothing is shown OnAdClosed never fires. The request builder only takes the targeting and drops it.
using System;

namespace GoogleMobileAds.Api
{
    public enum Gender { Unknown = 0, Male = 1, Female = 2 }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class AdRequest
    {
        AdRequest() { }

        public class Builder
        {
            public Builder SetGender(Gender gender) { return this; }
            public Builder SetBirthday(DateTime birthday) { return this; }
            public Builder AddKeyword(string keyword) { return this; }
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(string adUnitId) { }

        public event EventHandler<EventArgs> OnAdClosed { add { } remove { } }
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsLoaded() { return false; }

        public void LoadAd(AdRequest request)
        {
            var handler = OnAdFailedToLoad;
            if (handler != null) handler(this, new AdFailedToLoadEventArgs { Message = "No fill (ads stand-in: nothing is ever loaded)" });
        }

        public void Show() { }

        public void Destroy() { }
    }
}
