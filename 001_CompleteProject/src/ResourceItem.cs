/*
 * Pairs a resource description with a count stored as an ObscuredInt and exposed as a plain int.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ResourceItem  {
	
	public ResourceItem (ResourceDescription desc)
    {
		this.resDesc = desc;
	}

    public ResourceDescription resDesc { get; private set; }
	
    ObscuredInt _value;

    public int Value {
		get {
			return _value;	
		}
		set {
			_value = value;
		}
	}
}
