// Stands in for the framework's interstitial advert (kairo.unity.ad.InterstitialAd). The boot form
// only declares one; no advert is ever shown.
namespace kairo.unity.ad {
public class InterstitialAd {
}
}
