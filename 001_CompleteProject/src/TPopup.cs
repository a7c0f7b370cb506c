/*
 * Popup that closes itself four seconds after it starts.
 */
using UnityEngine;
using System.Xml.Serialization;

public class TPopup : InGamePopup {

    protected override void Start()
    {
        base.Start();

        Invoke("Close", 4f);
    }
}
