/*
 * Fetches every Parse "AdsSettings" object in a coroutine, polling the task once per frame until
 * it completes. It copies the Android ad interval and the banner switch into the User singleton
 * and PlayerPrefs, and other keys are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Parse;

public class Server : Singleton<Server> {

    public IEnumerator
    getAdsData()
    {
        var query = ParseObject.GetQuery("AdsSettings");

        var findTask = query.FindAsync();

        while (!findTask.IsCompleted) yield return null;

        if (!findTask.IsFaulted && !findTask.IsCanceled) {

            IEnumerable<ParseObject> results = findTask.Result;

            foreach (var obj in results) {

                string key = obj["key"].ToString();

                if (key != null) {

                    if (key.Equals("intervalAndroid")) {
                        Singleton<User>.Instance.adsInterval = obj.Get<int>("value");
                        Debug.Log("UOVO ### PARSE: interval = " + Singleton<User>.Instance.adsInterval);
                        PlayerPrefs.SetInt("Ads_interval", Singleton<User>.Instance.adsInterval);
                    } else if (key.Equals("bannerAndroid")) {
                        // A value of 1 turns banners on; any other number turns them off.
                        bool show = obj.Get<int>("value") == 1;
                        Singleton<User>.Instance.adsShowingBanners = show;
                        Debug.Log("UOVO ### PARSE: banner = " + Singleton<User>.Instance.adsShowingBanners);
                        PlayerPrefsX.SetBool("Ads_showingBanners", show);
                    }
                }
                
                // User is saved once per fetched object, whatever its key.
                Singleton<User>.Instance.save();
            }

        } else {
            // something went wrong
            ParseException error = (ParseException)findTask.Exception.InnerExceptions[0];
            // Only the first inner exception is logged.
            Debug.Log("Parse error: " + error.Message 
                  + " code:" + error.Code);
        }
    }
}
