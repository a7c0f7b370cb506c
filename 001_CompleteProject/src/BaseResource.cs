/*
 * Common fields for resource entries, including a list of behaviour strings.
 */
using System.Collections.Generic;

public class BaseResource
{
    public string typeId;
    public string name;
    public string description;
    public List<string> behaviourList = new List<string>();
}
