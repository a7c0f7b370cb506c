/*
 * Holds settings for a grid of prefab slots: a start point, the column and line counts, and their
 * spacing.
 */
using UnityEngine;

public class LevelSlotsContainerPage : MonoBehaviour
{
	public Transform startPoint;
	public GameObject prefab;
	public int collumnValue = 4;
	public int lineValue = 3;
	public int collumnSpacing = 240;
	public int lineSpacing = 180;

	void Start ()
	{
	
	}

	private void PopulateList ()
	{
	}
}
