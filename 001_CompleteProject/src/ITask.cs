/// <summary>
/// A step that TaskManager runs in turn: it reports complete or fail once Execute has done its work.
/// </summary>
public interface ITask
{
    event TaskManager.OnTaskManagerDelegate complete;
    event TaskManager.OnTaskManagerDelegate fail;

    void Execute();
}
