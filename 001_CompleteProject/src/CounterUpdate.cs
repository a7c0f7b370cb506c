using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a number in the Text on its object and counts it to a new value: counterUpdate(target,
/// amount) counts from target - amount to target over countDuration seconds.
/// </summary>
[RequireComponent(typeof(Text))]
public class CounterUpdate : MonoBehaviour
{
	public float countDuration = 1f;

	private int from;
	private int to;
	private float elapsed;

	public void setCounterValue(int value)
	{
		from = to = value;
		elapsed = countDuration;
		Show(value);
	}

	public void counterUpdate(int target, int amount)
	{
		from = target - amount;
		to = target;
		elapsed = 0f;
		Show(from);
	}

	void Update()
	{
		if (elapsed < countDuration)
		{
			elapsed += Time.deltaTime;
			Show(Mathf.RoundToInt(Mathf.Lerp(from, to, elapsed / countDuration)));
		}
	}

	private void Show(int value)
	{
		GetComponent<Text>().text = value.ToString();
	}
}
