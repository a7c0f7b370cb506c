public delegate void TaskDelegate(ITask task);

/// <summary>
/// A step that TaskManager runs in turn: it reports complete or fail once Execute has done its work.
/// </summary>
public interface ITask
{
    event TaskDelegate complete;
    event TaskDelegate fail;

    void Execute();
}
