/*
 * Keeps game progress and failed purchase transactions while offline, and sends them later.
 * AddLevel adds games, wins and currency to offlineModel and records each won level once. A win
 * saves the model as JSON in ObscuredPrefs. SendOfflineProgress takes a snapshot into sentModel
 * and sentLevels and queues a CallOffline. On success, its handler credits the currency, unlocks
 * the levels and subtracts the snapshot. It also queues one CallPayment per stored transaction.
 * LoadOfflineData restores the model and the three transaction lists from prefs.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using Gamemaster.Share;
using GameServices;
using UnityHelpers;
using UnityEngine;
using System.Text;
using CodeStage.AntiCheat.ObscuredTypes;

public class OfflineManager : MonoBehaviour {
	
	private const string OFFLINE_DATA_PREFS = "offDataPrefs";
	
	private const string GAMES = "games";
	private const string WINS = "wins";
	private const string CURRENCY = "currency";
	private const string LEVELS = "levels";
	
	/// <summary>
	/// levels keeps the order used for saving, and levelsById stops duplicates. Both must be
	/// changed together.
	/// </summary>
	private List<FinishLevel> levels = new List<FinishLevel>();
	private Dictionary<string, FinishLevel> levelsById = new Dictionary<string, FinishLevel>();
	/// <summary>
	/// SendOfflineProgress reads these three lists by the same index i, pairing entry i of each.
	/// Each list skips a value it already holds, without checking the other two lists.
	/// </summary>
	private List<string> transactionIds = new List<string>();
	private List<string> receiptIds = new List<string>();
	private List<string> transactionTypeIds = new List<string>();
	
	private Stats offlineStats;
	private OfflineModel offlineModel;
	private CallOffline callOffline;
	/// <summary>
	/// What the queued CallOffline sends; a success takes off only this much.
	/// </summary>
	private OfflineModel sentModel;
	/// <summary>
	/// The levels as they were at send time. The success handler removes exactly these.
	/// </summary>
	private List<FinishLevel> sentLevels;
	

	void Start () {
		
	}
	
	public void AddLevel(OfflineModel gameResult)
	{
		// Created on first use, so the first recorded game or currency starts from zero.
		if (offlineModel == null)
		{
			offlineModel = new OfflineModel();
		}
		
		offlineModel.games++;
		offlineModel.currency += gameResult.currency;
		// Only a win adds a level and triggers a save. A lost game changes the counts in memory
		// only, until the next save.
		if (gameResult.result == GameManager.RESULT_WON)
		{
			offlineModel.win++;
			AddElementToLevelList(gameResult.levelName, (int)CommunicationManager.Timestamp());	
		}
	}
	
	private void AddElementToLevelList(string levelName, int timestamp)
	{
		// A level won again keeps its first timestamp, but the save still runs.
		if(!levelsById.ContainsKey(levelName))
		{
			FinishLevel fl = new FinishLevel(levelName, timestamp);
			levelsById.Add(levelName, fl);
			levels.Add(fl);
		}
		// LoadOfflineData calls this too, so loading rewrites the prefs once for each stored
		// level.
		SaveOfflineData();
	}
	
	public int GetOfflineCurrency()
	{
		if(offlineModel != null)
			return offlineModel.currency;
		
		return 0;
	}
	
	public int GetFinishedCount()
	{
		return levels.Count;
	}
	
	public void AddCurrency(int currency)
	{
		if (offlineModel == null)
		{
			offlineModel = new OfflineModel();
		}
		// Not saved here; the value reaches prefs only at the next SaveOfflineData call.
		offlineModel.currency += currency;
	}
	
	public void AddTransactionFailed(string transactionId, string receipt, string typeId)
	{
		Debug.Log("AddTransactionFailed " + typeId + " transaction " + transactionId);
		// Each list is saved joined with ';' under its own key. Receipts are stored as UTF-8 bytes
		// rather than as a string.
		if(!transactionIds.Contains(transactionId))
		{
			transactionIds.Add(transactionId); 
			ObscuredPrefs.SetString(ResourceParser.PREFS_TRANSACTION_IDS, string.Join(";", transactionIds.ToArray()));
		}
		
		if(!receiptIds.Contains(receipt))
		{
			receiptIds.Add(receipt);
			ObscuredPrefs.SetByteArray(ResourceParser.PREFS_RECEIPT_IDS, Encoding.UTF8.GetBytes(string.Join(";", receiptIds.ToArray())));
		}
		
		if(!transactionTypeIds.Contains(typeId))
		{
			transactionTypeIds.Add(typeId);
			ObscuredPrefs.SetString(ResourceParser.PREFS_TRANSACTION_TYPE_IDS, string.Join(";", transactionTypeIds.ToArray()));
		}
	}
	
	
	
	public void SendOfflineProgress()
	{
		if(offlineModel != null)
		{
			// sentModel and sentLevels are separate copies fixed at send time. They give the
			// success handler exactly what to subtract.
			sentModel = new OfflineModel { games = offlineModel.games, win = offlineModel.win, currency = offlineModel.currency };
			sentLevels = new List<FinishLevel>(levels);
			callOffline = new CallOffline(offlineModel.games, offlineModel.win, offlineModel.currency, levels);
			callOffline.successful += CallOfflineSuccessfulHandler;
			callOffline.failed += CallOfflineFailedHandler;
			MonoSingleton<ApplicationManager>.instance.CommunicationManager.AddToQueue(callOffline);
		}
		
		// Runs only when all three lists are non-empty. Example: with 3 transactions, counter
		// starts at 3, and the third success clears all the lists and prefs. A failed payment has
		// no handler here, so in that round the lists and prefs stay as they are.
		if(transactionIds.Count > 0 && receiptIds.Count > 0 && transactionTypeIds.Count > 0)
		{
			int counter = transactionIds.Count;
			
			for(int i = 0; i < transactionIds.Count; i++)
			{
				Debug.Log("SendOfflineProgress " + transactionTypeIds[i]);
				ResourceDescription desc = MonoSingleton<ApplicationManager>.instance.DataBank.GetResourceDescriptionByTypeId(transactionTypeIds[i]);
				// Index i is also used on receiptIds and transactionTypeIds, so those lists need
				// at least as many entries as transactionIds.
				CallPayment callPurchase = new CallPayment(desc, transactionIds[i], receiptIds[i]);
				// callPurchase is declared inside the loop, so each delegate captures its own
				// call. All the delegates share the single counter.
				callPurchase.successful += delegate(string result)
				{
					Debug.Log("Send Offline transaction success: " + result + " typeId: " + callPurchase.desc.typeId);
					MonoSingleton<ApplicationManager>.instance.DataBank.addReward(callPurchase.desc.typeId);
					if (--counter <= 0)
					{
						transactionIds = new List<string>();
						receiptIds = new List<string>();
						transactionTypeIds = new List<string>();
						
						ObscuredPrefs.SetString(ResourceParser.PREFS_TRANSACTION_IDS, string.Empty);
						ObscuredPrefs.SetString(ResourceParser.PREFS_RECEIPT_IDS, string.Empty);
						ObscuredPrefs.SetString(ResourceParser.PREFS_TRANSACTION_TYPE_IDS, string.Empty);
					}
				};
				
				MonoSingleton<ApplicationManager>.instance.CommunicationManager.AddToQueue(callPurchase);
			}
		}
	}
	
	private void CallOfflineSuccessfulHandler(string result)
	{
		// Unsubscribes both handlers and drops callOffline, so the next send starts with a fresh
		// call.
		callOffline.successful -= CallOfflineSuccessfulHandler;
		callOffline.failed -= CallOfflineFailedHandler;
		callOffline = null;
		
		// Credits exactly the sent currency to TYPE_SC and passes the sent level names to
		// parseUnlockedLevels.
		MonoSingleton<ApplicationManager>.instance.DataBank.AddResourceItemByTypeId(ResourceParser.TYPE_SC, sentModel.currency);
		List<string> levelList = new List<string>();
		foreach(FinishLevel fl in sentLevels)
		{
			levelList.Add(fl.levelName);
		}
		UserModelConst.parseUnlockedLevels(levelList);
		
		// Only on success, and only what was sent is taken off: games finished while the call
		// waited stay for the next send. A failure keeps everything.
		offlineModel.games -= sentModel.games;
		offlineModel.win -= sentModel.win;
		offlineModel.currency -= sentModel.currency;
		foreach(FinishLevel fl in sentLevels)
		{
			levels.Remove(fl);
			levelsById.Remove(fl.levelName);
		}
		// Example: 5 games were sent and 2 more finished during the call, so games is now 2 and
		// the remainder is saved. At 0 games the stored JSON is emptied instead.
		if(offlineModel.games > 0)
		{
			SaveOfflineData();
		}
		else
		{
			ObscuredPrefs.SetString(OFFLINE_DATA_PREFS, string.Empty);
		}
	}
	
	private void CallOfflineFailedHandler(string result)
	{
		// On failure only the handlers are removed. offlineModel and levels are left untouched for
		// a later send.
		callOffline.successful -= CallOfflineSuccessfulHandler;
		callOffline.failed -= CallOfflineFailedHandler;
	}
	
	private void SaveOfflineData()
	{
		JSONObject jsonData = new JSONObject();
		jsonData.AddField(GAMES, offlineModel.games);
		jsonData.AddField(WINS, offlineModel.win);
		jsonData.AddField(CURRENCY, offlineModel.currency);
		// Each level is stored as a field named after the level, with its timestamp as the value.
		// LoadOfflineData reads the field keys back.
		JSONObject levelsObject = new JSONObject (JSONObject.Type.ARRAY);
		jsonData.AddField (LEVELS, levelsObject);
		foreach(FinishLevel fl in levels)
		{
			levelsObject.AddField(fl.levelName, fl.timestamp);
		}
		Debug.Log(jsonData.ToString());
		ObscuredPrefs.SetString(OFFLINE_DATA_PREFS, jsonData.ToString());
	}
	
	public void LoadOfflineData()
	{
		try{
			// An empty string means nothing was saved, and offlineModel stays null.
			string savedData = ObscuredPrefs.GetString(OFFLINE_DATA_PREFS, string.Empty);
			
			if(savedData.Length > 0)
			{
				offlineModel = new OfflineModel();
				
				JSONNode jsonData = JSON.Parse(savedData);
				
				offlineModel.games = jsonData[GAMES].AsInt;
				offlineModel.win = jsonData[WINS].AsInt;
				offlineModel.currency = jsonData[CURRENCY].AsInt;
				
				// Also copies the loaded game and win counts into the user's current stats.
				DataBank.userModel.CurrentStats.game = offlineModel.games;
				DataBank.userModel.CurrentStats.win = offlineModel.win;
				
				// The same string is parsed a second time, with JSONObject, to walk the level
				// keys.
				JSONObject levelsObject = new JSONObject(savedData).GetField(LEVELS);
				if (levelsObject != null)
				{
					foreach (string key in levelsObject.keys)
					{
						int value = 0;
						levelsObject.GetField(ref value, key);
						// Going through AddElementToLevelList drops duplicate levels and saves
						// again after each key.
						AddElementToLevelList(key, value);
					}
				}
			}
		}catch(Exception)
		{
			Debug.Log("Error in load offline data");
		}
		try{
			string transactionIdsStr = ObscuredPrefs.GetString(ResourceParser.PREFS_TRANSACTION_IDS, string.Empty);
			string[] storedTransactionIds = transactionIdsStr.Split(new char[] {';'});
			foreach(string str in storedTransactionIds)
			{
				// Skips empty segments from an empty string or a trailing ';', and values already
				// in memory, so loading twice adds no duplicates.
				if(!transactionIds.Contains(str) && str != string.Empty)
				{
					transactionIds.Add(str); 
					Debug.Log("LoadOfflineData transaction " + str);
				}
			}
			string receiptIdsStr = Encoding.UTF8.GetString(ObscuredPrefs.GetByteArray(ResourceParser.PREFS_RECEIPT_IDS));
			string[] storedReceiptIds = receiptIdsStr.Split(new char[] {';'});
			foreach(string str in storedReceiptIds)
			{
				if(!receiptIds.Contains(str) && str != string.Empty)
				{
					receiptIds.Add(str); 
					Debug.Log("LoadOfflineData receipt loaded");
				}
			}
			string typeIdStr = ObscuredPrefs.GetString(ResourceParser.PREFS_TRANSACTION_TYPE_IDS, string.Empty);
			string[] storedTypeIds = typeIdStr.Split(new char[] {';'});
			foreach(string str in storedTypeIds)
			{
				if(!transactionTypeIds.Contains(str) && str != string.Empty)
				{
					transactionTypeIds.Add(str); 
					Debug.Log("LoadOfflineData typeId " + str);
				}
			}
		}catch(Exception)
		{
			Debug.Log("Error in load transaction offline data");
		}
	}
}
