/*
 * Builds a name-change request whose JSON body carries the single name field.
 */
using UnityEngine;

public class CallChangeName : Call
{
    public CallChangeName(string name)
    {
        apiUrl = CommunicationManager.API_URL + "User/changeName" + CommunicationManager.SESSION_ID;

        callParams.Add("name", name);
        PrepareJson();
    }

}
