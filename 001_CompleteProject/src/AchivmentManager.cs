using UnityEngine;

/// <summary>
/// Reports finished levels and worlds to the game service's achievements: the achievement id is the
/// kind followed by the level or world index.
/// </summary>
public class AchivmentManager : MonoBehaviour
{
	public const string LEVEL_FINISHED = "level_finished_";
	public const string WORLD_FINISHED = "world_finished_";

	public void UpdateAchivmentStatus(string achievement, bool completed, int index)
	{
		Social.ReportProgress(achievement + index, completed ? 100.0 : 0.0, success =>
		{
			if (!success)
			{
				Debug.Log("Achivment not reported: " + achievement + index);
			}
		});
	}
}
