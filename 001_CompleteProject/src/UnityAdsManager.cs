/*
 * Initializes Unity Ads on Start and plays rewarded video for the "rewardedVideo" placement. A
 * fully watched video fires the double-coins reward event. The waiting popup is hidden whatever
 * the result.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class UnityAdsManager : MonoBehaviour
{
    public GameObject waitingPopup;

    private string gameId;
    public bool enableTestMode = true;
    private string zoneId = "rewardedVideo";

    void Start()
    {
        gameId = "YOUR_UNITY_ADS_GAME_ID";
        StartCoroutine("Initialize");
    }

    private IEnumerator Initialize()
    {
        //Checks wether the platform current running this Application is supported or not
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize(gameId, enableTestMode);
        }
        //This is the Loop to wait for the initiallizaion to complete
        while (!Advertisement.isInitialized || !Advertisement.IsReady())
        {
            yield return new WaitForSeconds(0.5f);
        }
    }

    public bool isVideoReady()
    {
        return Advertisement.IsReady(zoneId);
    }

    public void showVideo()
    {
        // When the placement is not ready nothing is shown and HandleShowResult never runs, so
        // waitingPopup is left as it was.
        if (Advertisement.IsReady(zoneId))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = HandleShowResult;
            Advertisement.Show(zoneId, options);
        }
    }

    private void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
	        case ShowResult.Finished:
	            Debug.Log("Video completed. User rewarded.");
	            EventManager.TriggerEvent(EventName.UI_DOUBLE_COINS_REWARD);
	            break;
	        case ShowResult.Skipped:
	            Debug.LogWarning("Video was skipped.");
	            break;
	        case ShowResult.Failed:
	            Debug.LogError("Video failed to show.");
	            break;
        }
        // Reached for finished, skipped and failed results alike.
        waitingPopup.SetActive(false);
    }
}
