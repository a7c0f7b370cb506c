/// <summary>
/// An obstacle LevelBuilder can stop when a level ends.
/// </summary>
public interface IObstacle
{
	void Stop();
}
