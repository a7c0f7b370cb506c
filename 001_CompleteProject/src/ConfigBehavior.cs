/*
 * Reads the "Initial" object of a config behavior. Player start values and ad settings are copied
 * into an InitialData model, while tuning values, links and the video reward are written straight
 * into static GameConst fields. Because those statics are shared, each construction overwrites
 * whatever an earlier config put there.
 */
using UnityEngine;

public class ConfigBehavior {

    public static string INITIAL = "Initial";
    public static string TYPE_SC = "Sc";
    public static string ACTIVE_PEN = "ActivePen";
    public static string ADS_ACTIVE = "AdsActive";
    public static string ADS_RESULT_POPUP_MOD = "adsResultPopupMod";
    public static string ADS_LEVEL_SELECTOR_MOD = "adsLevelSelectorMod";
    public static string ADS_SETTINGS_MOD = "adsSettingsMod";
    public static string IS_CHARTBOOST_ACTIVE = "isChartboostActive";

    public static string DOT_RADIUS_PREFS = "dotRadius";
    public static string OBSTACLE_FADING_TIME_PREFS = "obstacleFadingTime";
    public static string VIDEO_DEFAULT_REWARD = "videoDefaultReward";
    public static string SHARE_URL = "shareURL";
    public static string FACEBOOK_URL = "facebookURL";
    public static string TWITTER_URL = "twitterURL";
    public static string PRIVACY_URL = "privacyURL";
    public static string TERMS_URL = "termsURL";
    public static string CONTACT_MAIL = "contactMail";

    public ConfigBehavior (JSONObject initialObject)
    {
        JSONObject initialData = initialObject[INITIAL];

        Debug.Log("LOAD CONFIG BEHAVIOR");
        
        // The model must exist before the ref reads below, since each one writes into one of its
        // fields.
        initDataModel = new InitialData();
        // Ref reads take no default, so a missing key leaves that field at whatever InitialData
        // starts with.
        initialData.GetField(ref initDataModel.softCurrency, TYPE_SC, null);
        initialData.GetField(ref initDataModel.activePen, ACTIVE_PEN, null);
        
        initialData.GetField(ref initDataModel.adsActive, ADS_ACTIVE, null);
        initialData.GetField(ref initDataModel.adsResultPopupMod, ADS_RESULT_POPUP_MOD, null);
        initialData.GetField(ref initDataModel.adsLevelSelectorMod, ADS_LEVEL_SELECTOR_MOD, null);
        initialData.GetField(ref initDataModel.adsSettingsMod, ADS_SETTINGS_MOD, null); 
        initialData.GetField(ref initDataModel.isChartboostActive, IS_CHARTBOOST_ACTIVE, null);
        
        // These out reads always assign, so an absent key resets the global to the given fallback:
        // a dot radius of 26 and a fading time of 3.
        initialData.GetField(out GameConst.DOT_RADIUS, DOT_RADIUS_PREFS, 26f);
        initialData.GetField(out GameConst.OBSTACLE_FADING_TIME, OBSTACLE_FADING_TIME_PREFS, 3f);

        // Links and the contact address fall back to empty strings when absent.
        initialData.GetField(out GameConst.shareURL, SHARE_URL, string.Empty);
        initialData.GetField(out GameConst.facebookURL, FACEBOOK_URL, string.Empty);
        initialData.GetField(out GameConst.twitterURL, TWITTER_URL, string.Empty);
        initialData.GetField(out GameConst.privacyURL, PRIVACY_URL, string.Empty);
        initialData.GetField(out GameConst.termsURL, TERMS_URL, string.Empty);
        initialData.GetField(out GameConst.contactMail, CONTACT_MAIL, string.Empty);

        // Video reward falls back to 5 when the key is absent.
        initialData.GetField(out GameConst.VIDEO_DEFAULT_REWARD, VIDEO_DEFAULT_REWARD, 5);
    }

    /// <summary>
    /// Set only in the constructor and read-only to other classes.
    /// </summary>
    public InitialData initDataModel{  get; private set; }
}
