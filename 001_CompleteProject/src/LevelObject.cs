/*
 * Wraps an LvlDefinition with progress flags. The constructor starts isCurrent and finished as
 * false, and the definition is exposed only through a getter.
 */
using UnityEngine;

public class LevelObject
{
    public bool isCurrent;
    public bool finished;
    private LvlDefinition _levelDefinition;

    public LevelObject(LvlDefinition levelDefinition)
    {
        _levelDefinition = levelDefinition;
        isCurrent = false;
        finished = false;
    }

    public LvlDefinition levelDefinition
    {
        get
        {
            return _levelDefinition;
        }
    }
}
