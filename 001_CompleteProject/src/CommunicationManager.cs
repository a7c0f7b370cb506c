/*
 * Runs HTTP requests to the game API one at a time, in first-in-first-out order, from a Unity
 * MonoBehaviour. AddToQueue starts a call only when nothing is running. RunCall then launches a
 * request coroutine and a timeout coroutine, and whichever ends the call goes through StopCall.
 * StopCall cancels both coroutines, reports the result to the Call and starts the next queued
 * call. Endpoint URLs and request headers are static and are chosen once in the static
 * constructor, and a session cookie read from responses is kept in the static SESSION_ID.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GarraVel;
using System.Text;

public class CommunicationManager : MonoBehaviour {
	public enum CallResult { ERROR, SUCCESS, CANCEL};

    public enum ENV { DEV, QA, LIVE};

	private const int TIME_OUT = 5;

    public const string URL_QA = "http://qa-api.example";

    public const string URL_DEV = "http://dev-api.example";

	public const string URL_LIVE = "https://api.example/0.1";

    /// <summary>
    /// Only the static constructor reads currentEnv, so the URLs follow the value set by this
    /// initializer; assigning it later does not change API_URL or CONFIG_URL.
    /// </summary>
    public static ENV currentEnv = ENV.LIVE;

    public static string API_URL;

    public static string CONFIG_URL;

    static CommunicationManager()
    {
        if(currentEnv == ENV.QA)
        {
            API_URL = URL_QA + "/?q=Api/";

            CONFIG_URL = URL_QA + "/defs.json";
        }
        else if (currentEnv == ENV.DEV)
        {

            API_URL = URL_DEV + "/?q=Api/";

            CONFIG_URL = URL_DEV + "/defs.json";
        }
        else if (currentEnv == ENV.LIVE)
        {
            API_URL = URL_LIVE + "/?q=Api/";

            CONFIG_URL = URL_LIVE + "/defs.json";
        }
        headers = new Dictionary<string,string>();
        
        headers.Add("Content-Type", "application/json");
        headers.Add("Cookie", "Our session cookie");
    }

    public static string SESSION_ID;

    public CommunicationManager()
    {

    }

    private List<Call> calls = new List<Call>();
    private Call currentCall;
    private WWW www;
    private WWWForm wwwForm;
    private string currentUrl;

    static Dictionary<string, string> headers;

	/// <summary>
	/// A call added while another runs waits in the list, and StopCall starts it once the calls
	/// ahead of it have ended.
	/// </summary>
	public void AddToQueue(Call call)
	{
		calls.Add(call);
		if (!processing)
		{
			RunCall(call);
		}
	}

	void RunCall(Call call)
	{
        processing = true;
		currentCall = call;
        Debug.Log("RUN CALL " + call.apiUrl);
        // Both coroutines are started by name, so StopAllCoroutines in StopCall cancels whichever
        // of the two is still running.
        // The timeout starts first, so a call that ends at once inside IRunCall stops its own
        // timeout and leaves none behind.
		StartCoroutine("IStartTimeOut");
        StartCoroutine("IRunCall");
	}


    IEnumerator IRunCall()
    {
        bool sessionAvailable = true;
        // A call that needs a session fails at once with ERROR until some earlier response has set
        // SESSION_ID.
        if(currentCall.requiredSession && SESSION_ID == null)
        {
            sessionAvailable = false;
        }
        if (NetworkIsAvaliable() && sessionAvailable)
        {
            wwwForm = new WWWForm();

            currentUrl = currentCall.apiUrl;
			
            // When loadJson is false the request is a POST with the UTF-8 JSON body and the shared
            // headers; otherwise it is a GET with no body.
            if (!currentCall.loadJson)
            {
                Byte[] postData = System.Text.Encoding.UTF8.GetBytes(currentCall.jsonString);

                www = new WWW(currentUrl, postData, headers);
            }
            else
            {

                www = new WWW(currentUrl);
            }
            // Polls once per frame; if the timeout ends the call first, this coroutine is stopped
            // while it waits here.
            while (www != null && !www.isDone)
            {
                yield return null;
            }
            if (www.error != null)
            {
                Debug.Log("WWW Error : " + www.error);
                StopCall(CallResult.ERROR, String.Empty);
            }
            else
            {
                if(www.responseHeaders.ContainsKey("SET-COOKIE"))
                {
                    SESSION_ID = www.responseHeaders["SET-COOKIE"];
                    // Keeps only the text before the first ';' and prefixes '&', so "sid=abc;
                    // path=/" becomes "&sid=abc"; with no ';' the whole header value is kept.
                    int index = SESSION_ID.IndexOf(";");
                    if(index > 0)
                    {
                        SESSION_ID = "&" + SESSION_ID.Substring(0,index);
                    }
                }
                Debug.Log("WWW SUCCESS : " + www.text);
                StopCall(CallResult.SUCCESS, www.text);
            }
        }
        else
        {
            Debug.Log("Network is not avaliable");
            StopCall(CallResult.ERROR, String.Empty);
        }
    }

    void StopCall(CallResult result, string data)
	{
		// Cancels both the request and the timeout coroutine, so ending a call from either side
		// leaves no stale timer that could end the next call.
		StopAllCoroutines();

        if (www != null)
        {
            www.Dispose();
            www = null;
        }

        wwwForm = null;

		currentCall.EndCall(result, data);
		
		calls.Remove (currentCall);
		currentCall = null;
		// calls[0] is the oldest waiting call, which keeps the queue in first-in-first-out order.
		if (calls.Count > 0)
		{
			RunCall(calls[0]);
		}
		else
		{
			processing = false;
		}
	}

	IEnumerator IStartTimeOut()
	{
		// Each RunCall starts a fresh timer, so every call gets its own TIME_OUT of 5 seconds.
		yield return new WaitForSeconds(TIME_OUT);
		Debug.LogError("Time out call !!!!! ");
        if (processing)
        {
            StopCall(CallResult.ERROR, String.Empty);
        }
	}

    public static bool NetworkIsAvaliable()
	{
		// Returns true whenever reachability is not NotReachable and TestConnection does not
		// throw; the stored test status does not affect the result.
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			try
			{
				connectionTestResult = Network.TestConnection();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}


	public static double Timestamp()
	{
		// Returns the seconds elapsed since this fixed UTC instant as a double, including
		// fractions of a second.
		DateTime utc0 = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
		
		return (DateTime.UtcNow - utc0).TotalSeconds;
	}
	/// <summary>
	/// True from RunCall until StopCall finds the queue empty; AddToQueue checks it so that a
	/// second call is never started alongside the first.
	/// </summary>
	private bool processing = false;

	private static ConnectionTesterStatus connectionTestResult;
}
