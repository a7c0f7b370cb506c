/*
 * Downloads the game config without a session, parses it, saves it locally, and falls back to the
 * saved copy when the request fails.
 */
using SimpleJSON;
using UnityEngine;

public class CallLoadConfig : Call
{
    private int configVersion;

    public CallLoadConfig(int configVersion)
    {
        loadJson = true;
        requiredSession = false;
        // Appending the current timestamp makes each request URL differ.
        apiUrl = CommunicationManager.CONFIG_URL + "?" + CommunicationManager.Timestamp().ToString();
        this.configVersion = configVersion;
    }

    protected override void ParseData(string data)
    {
        base.ParseData(data);

        // The config is parsed before it is saved, and successful then fires with an empty string.
        ResourceParser.Parse(data);
        LocalConfigController.SaveLocalDataConfing(data);
        if (successful != null)
        {
            successful(string.Empty);
        }
    }

    protected override void CallError()
    {
        base.CallError();
        // Parses the last locally saved config in place of the server copy.
        ResourceParser.Parse(LocalConfigController.LoadLocalDataConfig());
    }
}
