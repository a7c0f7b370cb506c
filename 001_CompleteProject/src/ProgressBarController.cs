/*
 * Animates a UI image's fill amount toward the share of tasks a TaskManager has finished. Init
 * reads the task count, subscribes to the completion event and shows the first step at once. Each
 * finished task, except a LoadAssetBundlesTask, raises the target through BarUpdate. Update then
 * moves the fill toward that target every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBarController : MonoBehaviour {
	
	public TaskManager taskManager;
    private float _currentValue;
    private float _destinationValue;
    private float _valueToAdd;

    private float taskCount;
    public Image progressBarImage;
    private float _offset = 0.1f;
    private float currentTaskIndex = 1f;
    private int _countingTime = 10;      //Mille saniye

	// Use this for initialization

	 public void Init() {
        taskCount = taskManager.GetTaskListCount;
        taskManager.complete += TaskFinished;
        progressBarImage.fillAmount = 0f;
        BarUpdate(currentTaskIndex / taskCount);
    }

    private void TaskFinished(ITask task)
    {
        if (task.GetType() == typeof(LoadAssetBundlesTask))
        {
            return;
        }
        // The index grows before the division, so with 4 tasks Init shows 1/4 and the first
        // counted completion targets 2/4.
        BarUpdate(((currentTaskIndex += 1f) / taskCount));
        if (currentTaskIndex == taskCount)
            taskManager.complete -= TaskFinished;
    }

    // Update is called once per frame
	void Update () {
	    if (progressBarImage != null && _valueToAdd > 0) {
            _valueToAdd -= _offset;
            // Once the remaining amount drops below zero, the fill snaps to the exact target
            // instead of overshooting it.
            if (_valueToAdd < 0) {
                _offset = 0f;
                _valueToAdd = 0f;
                progressBarImage.fillAmount = _destinationValue;
            } else {
                _currentValue += _offset;
                progressBarImage.fillAmount = _currentValue;
            }
        }
    }

    private void BarUpdate(float newValue) {
        // Targets at or below the current one are ignored, so the bar only moves forward.
        if (newValue > _destinationValue) {
            _destinationValue = newValue;
            _currentValue = progressBarImage.fillAmount;
            _valueToAdd = _destinationValue - _currentValue;
            // With _countingTime 10 the divisor is 0.3, so a gap of 0.3 gives a step of 1 per
            // frame. The 0.15 floor keeps small gaps from crawling.
            _offset = Mathf.Abs(_valueToAdd) / ((30 * _countingTime) / 1000f);
            _offset = Mathf.Max(0.15f, _offset);
        }
    }
}
