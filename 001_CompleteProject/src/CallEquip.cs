/*
 * Builds an equip request for the given typeId, sending it as the only JSON field.
 */
using DataTypes;
using UnityEngine;

public class CallEquip : Call
{
    public CallEquip(string typeId)
    {
        apiUrl = CommunicationManager.API_URL + "EquipableBehavior/equip" + CommunicationManager.SESSION_ID;

        callParams.Add("typeId", typeId);
        PrepareJson();
    }
}
