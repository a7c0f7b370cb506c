/*
 * Runs queued ITask objects one at a time in ascending priority order. StartTasks sorts the list
 * and starts the head, and the head stays the running task until its complete or fail callback
 * fires. Either callback unsubscribes from the task, removes the head and starts the next one,
 * until the list empties and the running flag clears. Only successful tasks are reported through
 * the complete event.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskManager : MonoBehaviour {

	private class TaskWrapper{
		public ITask task;
		public int priority;
		public string taskName;

		public TaskWrapper(ITask task, int priority, string taskName){
			this.task = task;
			this.priority = priority;
			this.taskName = taskName;
		}
	}

	public delegate void OnTaskManagerDelegate(ITask task);
	public event OnTaskManagerDelegate complete;
	private List<TaskWrapper> taskList = new List<TaskWrapper>();
	private bool _isRunning = false;
	private ITask _currentTask;

	public void AddTask(ITask task, int priority, string taskName){
		taskList.Add(new TaskWrapper(task, priority, taskName));
	}

	public void StartTasks(){
		_isRunning = true;
		// Lower numbers run first; priorities 3, 1, 2 run as 1, 2, 3. List.Sort is not stable, so
		// tasks with equal priority may run in any order.
		taskList.Sort(SortByPriority);
		GetTaskToExecute();
	}

	void GetTaskToExecute(){
		if(taskList.Count > 0){
			_currentTask = taskList[0].task;
			// Handlers are attached before Execute, so a task that signals completion inside
			// Execute is still caught.
			_currentTask.complete += onTaskComplete;
			_currentTask.fail += onTaskFail;
			_currentTask.Execute();
		}
		else{
			FinishedTasks();
		}
	}

	void FinishedTasks(){
		_isRunning = false;
	}
	
	void onTaskComplete(ITask task){
		_currentTask.complete -= onTaskComplete;
		_currentTask.fail -= onTaskFail;

		if(complete != null){
			complete(task);
		}

		// The head is removed only after listeners run, so during the event the finished task is
		// still first in the list.
		taskList.RemoveAt(0);
		GetTaskToExecute();
	}

	/// <summary>
	/// A failed task is unsubscribed and dropped, and the queue goes on with the next one.
	/// </summary>
	void onTaskFail(ITask task){
		_currentTask.complete -= onTaskComplete;
		_currentTask.fail -= onTaskFail;

		taskList.RemoveAt(0);
		GetTaskToExecute();
	}
	
	int SortByPriority(TaskWrapper a, TaskWrapper b){
		int priority1 = a.priority;
		int priority2 = b.priority;
		
		if (priority1 != priority2) 
			return (priority1 > priority2) ? 1 : -1;
		
		return 0;
	}

	public int GetTaskListCount{
		get { return taskList.Count; }
	}

	void CleanTaskList(){
		taskList.Clear();
	}
}
