/*
 * Preloads ad placements and shows them, or interstitials, on request. When the SDK is connected,
 * Open subscribes to the placement callbacks. It then creates and requests each listed placement
 * not yet cached, and sets the ServerClient wwwAccessDummy flag for each request. Each callback
 * removes that name from the list and clears the flag, and Done unsubscribes. ShowPlacement
 * displays a cached placement only once its content is ready and available. ShowInterstitialX runs
 * a coroutine that keeps calling Show while one error code is reported.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TapjoyUnity;

public class SCAPI_PreloadPlacement : SCAPI_Base
{
    public const string open_home = "open_home";
    public const string open_map = "open_map";
    public const string open_party = "open_party";
    public const string open_friend = "open_friend";
    public const string open_gacha = "open_gacha";
    public const string open_presentbox = "open_presentbox";

    private static int errorCode = 0;
    private static bool isBusy = false;

    /// <summary>
    /// Static, so placements created by one instance stay cached for later instances and for
    /// ShowPlacement.
    /// </summary>
    private static Dictionary<string, TJPlacement> placements = new Dictionary<string, TJPlacement>();
    /// <summary>
    /// A name is removed once its request succeeds or fails, so a later Open does not request it
    /// again.
    /// </summary>
    private static List<string> placementNames = new List<string>() { open_home, open_map, open_party, open_friend, open_gacha, open_presentbox };

    private void OnRequestSuccess(TJPlacement placement)
    {
        placementNames.Remove(placement.GetName());
        sc.wwwAccessDummy = false;
    }

    private void OnRequestFailure(TJPlacement placement, string error)
    {
        placementNames.Remove(placement.GetName());
        sc.wwwAccessDummy = false;
    }

    public override bool Done(string res)
    {
        // Removes the handlers this instance added in Open; without this they would stay
        // subscribed to the static events.
        TJPlacement.OnRequestSuccess -= OnRequestSuccess;
        TJPlacement.OnRequestFailure -= OnRequestFailure;
        return true;
    }

    public override void Open()
    {
        // Returns before subscribing, so no handler is added and nothing is requested while the
        // SDK is not connected.
        if (!Tapjoy.IsConnected) return;

        TJPlacement.OnRequestSuccess += OnRequestSuccess;
        TJPlacement.OnRequestFailure += OnRequestFailure;

        sc = ServerClient.Instance;
        foreach (string name in placementNames ) {
            // Skips names already in the dictionary; placements.Add would throw on a duplicate
            // key.
            if (placements.ContainsKey(name) == true) continue;
		    TJPlacement placement = TJPlacement.CreatePlacement(name);
            if (placement != null )
            {
                placement.RequestContent();
                placements.Add(name, placement);
                sc.wwwAccessDummy = true;
            }
		}
    }

    /// <summary>
    /// 該当プレースメントを表示
    /// </summary>
    /// <param name="placementName"></param>
    public static void ShowPlacement(string placementName)
    {
        if( Tapjoy.IsConnected == false ) return;
        if (placements.ContainsKey(placementName) == true)
        {
            TJPlacement placement = placements[placementName];
            // A placement is shown only when it is non-null and both content checks pass;
            // otherwise the call does nothing.
            if (placement != null && placement.IsContentReady() && placement.IsContentAvailable()) placement.ShowContent();
		}
    }

    public static void ShowInterstitialX(string spotName)
    {
        // Ignores the call while an earlier interstitial loop is still running.
        if (isBusy) return;
        ServerClient.Instance.StartCoroutine(ShowInterstitial(spotName));
    }

    public static IEnumerator ShowInterstitial(string spotName)
    {
        MetapsAnalyticsScript.Interstitial interstitial = new MetapsAnalyticsScript.Interstitial( spotName, spotName);
        interstitial.Load();

        MetapsAnalyticsScript.onShowNotPossible += onShowNotPossible;

        isBusy = true;
        errorCode = 0;
        // Waits 0.5 s before each Show and loops while the last code reported to onShowNotPossible
        // is 3. errorCode is reset to 0 just before the loop, so a code left from an earlier run
        // does not start a repeat.
        do
        {
            yield return new WaitForSeconds(0.5f);
            MetapsAnalyticsScript.Interstitial.Show();
        } while (errorCode == 3);

        isBusy = false;
        MetapsAnalyticsScript.onShowNotPossible -= onShowNotPossible;
    }

    private static void onShowNotPossible(int code)
    {
        errorCode = code;
    }
}
