// Stand-in for the Android ad bridge (Aux_UnityAndroid). This host has no ad service: an
// interstitial is never shown, and the request is written to the log.
using UnityEngine;

public class Aux_UnityAndroid
{
    public void showAdInter(string placement)
    {
        Debug.Log("Aux_UnityAndroid: no interstitial ad shown for '" + placement + "' on this host");
    }
}
