using System;
using UnityEngine;

/// <summary>
/// A command that opens something; it tells its listeners when it has done its work.
/// </summary>
public abstract class BaseCommand
{
    public event Action<BaseCommand> commandSuccess;

    public abstract GameObject Execute(Popup parentPopup = null);

    public virtual void Cancel()
    {
        Cleanup();
    }

    protected void NotifyCommandSuccess()
    {
        if (commandSuccess != null)
        {
            commandSuccess(this);
        }
    }

    protected virtual void Cleanup()
    {
    }
}
