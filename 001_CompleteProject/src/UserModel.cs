/*
 * Holds the player's profile in memory and writes most changes straight to ObscuredPrefs so they
 * persist. The constructor loads flags, names, the version and two comma-joined level lists from
 * prefs. InitUserConfig needs the ApplicationManager data bank, then loads the active pen and soft
 * currency. On first run, detected by the absence of a stored active pen, it also grants the
 * starting currency to the bank. The user login, version, stats and finished levels are kept only
 * in memory, and the ads fields are saved by their setters but never loaded here.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Stores.DataBank;
using UnityHelpers;

public class UserModel{
	private ObscuredString _userName;
	private ObscuredString _userLogin;
	private ObscuredString _userLocalLogin;
	private ObscuredInt _softCurrency;
	private Stats _stats;
	private ResourceDescription _activePenModel;
	private ObscuredString _activePen;
	private ObscuredBool _crateLocalAccount;
	private List<string> _pens = new List<string>();
	private List<string> _finishedLevels = new List<string>();
	private List<string> _doubleRewardLevelNames = new List<string>();
	private List<string> _unlockedLevelNames = new List<string>();
	private ObscuredBool _adsActive;
	private ObscuredInt _adsResultPopupMod;
	private ObscuredInt _adsLevelSelectorMod;
	private ObscuredInt _adsSettingsMod;
	private ObscuredBool _isChartboostActive;
	private bool _isVideoRecordingAvailable;
	private int _version;
	private bool _gameCenterAvailable;

	private DataBank _dataBank;
	
	/// <summary>
	/// Resolved from the singleton on first access; only InitUserConfig and the ActivePen setter
	/// use it, so the constructor never touches the ApplicationManager.
	/// </summary>
	private DataBank dataBank
	{
		get
		{
			if(_dataBank == null)
			{
				_dataBank = MonoSingleton<ApplicationManager>.instance.DataBank;
			}
			return _dataBank;
		}
	}
	
	public UserModel(){
		_crateLocalAccount = ObscuredPrefs.GetBool(UserModelConst.CRATE_LOCAL_ACCOUNT_PREFS, false);
		_isVideoRecordingAvailable = ObscuredPrefs.GetBool(UserModelConst.VIDEO_RECORDING_AVALIABLE, false);
		_gameCenterAvailable = ObscuredPrefs.GetBool(UserModelConst.GAME_CENTER_AVAILABLE, false);
		_userName = ObscuredPrefs.GetString(UserModelConst.USER_NAME_PREFS, string.Empty);
		_userLocalLogin = ObscuredPrefs.GetString(UserModelConst.USER_LOCAL_LOGIN_PREFS , string.Empty);
		_version = ObscuredPrefs.GetInt(UserModelConst.VERSION_PREFS, 1);
		string doubleRewardWatchedLvls = ObscuredPrefs.GetString(ResourceParser.DOUBLE_REWARD_WATCHED_LVLS, string.Empty);
		// Duplicates are dropped; a stored "a,b,a" yields [a, b]. Empty entries are not filtered
		// here, so an empty stored string leaves one empty name in the list.
		string[] strDoubleRewardLevels = doubleRewardWatchedLvls.Split(',');
		foreach(var key in strDoubleRewardLevels){
			if(!_doubleRewardLevelNames.Contains(key)){
				_doubleRewardLevelNames.Add(key);
			}

		}

		string unlockedLevels = ObscuredPrefs.GetString(ResourceParser.UNLOCKED_LVLS, string.Empty);
		string[] strUnlockedLevels = unlockedLevels.Split(',');
		foreach(var key in strUnlockedLevels){
			// The length check skips empty entries, so "lvl1,,lvl2" yields [lvl1, lvl2].
			if(!_unlockedLevelNames.Contains(key) && key.Length > 0){
				_unlockedLevelNames.Add(key);
			}
			
		}
	}

	public void InitUserConfig(InitialData initDataModel)
	{
		Debug.Log("trallala");
		Debug.Log(ObscuredPrefs.HasKey(UserModelConst.ACTIVE_PEN));
		// The ActivePen setter below stores this key, so the starting currency is granted to the
		// data bank only on the first run.
		if(!ObscuredPrefs.HasKey(UserModelConst.ACTIVE_PEN))
		{
			dataBank.AddResourceItemByTypeId(ResourceParser.TYPE_SC, initDataModel.softCurrency);
		}
		
		// A stored value takes precedence over the initial data; the setter writes it back and
		// resolves the pen model.
		ActivePen = ObscuredPrefs.GetString(UserModelConst.ACTIVE_PEN, initDataModel.activePen);
		SoftCurrency = ObscuredPrefs.GetInt(UserModelConst.SOFT_CURRENCY_PREFS, initDataModel.softCurrency);
		
		if(CurrentStats == null){
			CurrentStats = new Stats(0, 0, 0);
		}
	}

	public void AddDoubleRewardLevelNames(string lvlName){
		// Duplicates are ignored; each new name rewrites the whole joined string in prefs.
		if(!_doubleRewardLevelNames.Contains(lvlName)){
			_doubleRewardLevelNames.Add(lvlName);
			ObscuredPrefs.SetString(ResourceParser.DOUBLE_REWARD_WATCHED_LVLS, String.Join(",", _doubleRewardLevelNames.ToArray()));
		}
	}

	public List<string> DoubleRewardLevelNames{
		// Returns the live list, so entries added through it directly are not saved.
		get {return _doubleRewardLevelNames; }
	}

	public void AddUnlockedLevelName(string lvlName){
		if(!_unlockedLevelNames.Contains(lvlName)){
			_unlockedLevelNames.Add(lvlName);
			ObscuredPrefs.SetString(ResourceParser.UNLOCKED_LVLS, String.Join(",", _unlockedLevelNames.ToArray()));
		}
	}

	public List<string> UnlockedLevelNames{
		get { return _unlockedLevelNames; }
	}

	public bool IsVideoRecordingAvaliable{
		get { return _isVideoRecordingAvailable; }
		set { 
			_isVideoRecordingAvailable = value;
			ObscuredPrefs.SetBool(UserModelConst.VIDEO_RECORDING_AVALIABLE, _isVideoRecordingAvailable);	 
		}
	}

	public bool gameCenterAvaliable{
		get { return _gameCenterAvailable; }
		set { 
			_gameCenterAvailable = value;
			ObscuredPrefs.SetBool(UserModelConst.GAME_CENTER_AVAILABLE, _gameCenterAvailable);	 
		}
	}

	public int Version{
		get { return _version; }
		set { _version = value; }
	}

	public void AddSoftCurrency(int softValue){
		// Clamped at zero; 5 plus -8 stores 0.
		SoftCurrency = Mathf.Max(0, SoftCurrency + softValue);
	}

	public Stats CurrentStats{
		get { return _stats; }
		set { _stats = value; }
	}

	public void AddFinishedLevel(string levelId){
		// Empty ids are skipped, but duplicates are allowed and the list is never saved.
		if(levelId.Length > 0){
			_finishedLevels.Add(levelId);
		}
	}

	public List<string> FinishedLevels{
		get { return _finishedLevels; }
		private set { _finishedLevels = value; }
	}

	public string UserName{
		get { return _userName; }
		set { _userName = value;
			ObscuredPrefs.SetString(UserModelConst.USER_NAME_PREFS, _userName);
		}
	}

	public string UserLogin{
		get { return _userLogin; }
		set { _userLogin = value;
		}
	}

	public string UserLocalLogin{
		get { return _userLocalLogin; }
		set { _userLocalLogin = value;
			ObscuredPrefs.SetString(UserModelConst.USER_LOCAL_LOGIN_PREFS, _userLocalLogin);
		}
	}

	public string ActivePen{
		get { return _activePen; }
		set { _activePen = value;
				try{
					_activePenModel = dataBank.GetResourceDescriptionByTypeId(value);
				}catch(System.Exception e){
					_activePenModel = null;      
					Debug.LogError("User Model - Active Pen Exepcition "+e.Message);
				}
				
				ObscuredPrefs.SetString(UserModelConst.ACTIVE_PEN, _activePen);
		}
	}

	public ResourceDescription ActivePenModel{
		get{ return _activePenModel; }
	}

	/// <summary>
	/// The setter saves each change; AddSoftCurrency goes through it as well.
	/// </summary>
	public int SoftCurrency{
		get { return _softCurrency; }
		set { _softCurrency = value;
			ObscuredPrefs.SetInt(UserModelConst.SOFT_CURRENCY_PREFS, _softCurrency);
		}
	}

	public bool CrateLocalAccount{
		get { return _crateLocalAccount; }
		set { _crateLocalAccount = value;
				ObscuredPrefs.SetBool(UserModelConst.CRATE_LOCAL_ACCOUNT_PREFS, _crateLocalAccount);
		}
	}
	
	/// <summary>
	/// Each setter saves to prefs, but the constructor does not read these keys, so the fields
	/// start at their defaults.
	/// </summary>
	public bool AdsActive{
		get { return _adsActive; }
		set { _adsActive = value;
			ObscuredPrefs.SetBool(ResourceParser.ADS_ACTIVE, _adsActive);
		}
	}
	
	public int AdsResultPopupMod{
		get { return _adsResultPopupMod; }
		set { _adsResultPopupMod = value;
			ObscuredPrefs.SetInt(ResourceParser.ADS_RESULT_POPUP_MOD, _adsResultPopupMod);
		}
	}
	
	public int AdsLevelSelectorMod{
		get { return _adsLevelSelectorMod; }
		set { _adsLevelSelectorMod = value;
			ObscuredPrefs.SetInt(ResourceParser.ADS_LEVEL_SELECTOR_MOD, _adsLevelSelectorMod);
		}
	}
	
	public int AdsSettingsMod{
		get { return _adsSettingsMod; }
		set { _adsSettingsMod = value;
			ObscuredPrefs.SetInt(ResourceParser.ADS_SETTINGS_MOD, _adsSettingsMod);
		}
	}
	
	
	public bool IsChartboostActive{
		get { return _isChartboostActive; }
		set { _isChartboostActive = value;
			ObscuredPrefs.SetBool(ResourceParser.IS_CHARTBOOST_ACTIVE, _isChartboostActive);
		}
		
	}
	
	
	
	
}
