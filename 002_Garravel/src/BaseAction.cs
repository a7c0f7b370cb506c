using System.Collections.Generic;
using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// An action run over frames on a game object: Start hands it to the object's ActionRunner, which
	/// steps it each frame until it is done or cancelled.
	/// </summary>
	public abstract class BaseAction
	{
		protected GameObject target;
		public bool IsDone { get; protected set; }

		public void Start(GameObject target)
		{
			Begin(target);
			ActionRunner runner = target.GetComponent<ActionRunner>();
			if (runner == null)
			{
				runner = target.AddComponent<ActionRunner>();
			}
			runner.Add(this);
		}

		public void Cancel()
		{
			IsDone = true;
		}

		/// <summary>
		/// Prepares a run on the target (a sequence begins each part when it is reached).
		/// </summary>
		public virtual void Begin(GameObject target)
		{
			this.target = target;
			IsDone = false;
		}

		/// <summary>
		/// Advances by dt seconds; returns the time left over once done, else a negative value.
		/// </summary>
		public abstract float Step(float dt);
	}

	/// <summary>
	/// An action with a duration: Update gets the share of it that has passed, from 0 to 1.
	/// </summary>
	public abstract class FiniteTimeAction : BaseAction
	{
		public float duration;
		private float elapsed;

		public override void Begin(GameObject target)
		{
			base.Begin(target);
			elapsed = 0f;
			OnStart();
		}

		public override float Step(float dt)
		{
			if (IsDone)
			{
				return dt;
			}
			elapsed += dt;
			Update(duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f);
			if (elapsed < duration)
			{
				return -1f;
			}
			IsDone = true;
			return elapsed - duration;
		}

		protected virtual void OnStart()
		{
		}

		protected internal abstract void Update(float t);
	}

	/// <summary>
	/// Holds the action it started, so starting another or cancelling stops the old one.
	/// </summary>
	public struct ActionHolder
	{
		private BaseAction action;

		/// <summary>
		/// Holds an action already started.
		/// </summary>
		public ActionHolder(BaseAction action)
		{
			this.action = action;
		}

		public void StartAction(BaseAction newAction, GameObject target)
		{
			CancelAction();
			action = newAction;
			action.Start(target);
		}

		public void CancelAction()
		{
			if (action != null)
			{
				action.Cancel();
				action = null;
			}
		}
	}

	public static class ActionHolderListExtension
	{
		public static void AddAction(this List<ActionHolder> holders, BaseAction action)
		{
			holders.Add(new ActionHolder(action));
		}

		public static void CancelAllActions(this List<ActionHolder> holders)
		{
			foreach (ActionHolder holder in holders)
			{
				holder.CancelAction();
			}
		}
	}

	/// <summary>
	/// Steps the actions started on its game object, with the game's frame time.
	/// </summary>
	public class ActionRunner : MonoBehaviour
	{
		private readonly List<BaseAction> actions = new List<BaseAction>();

		public void Add(BaseAction action)
		{
			actions.Add(action);
		}

		void Update()
		{
			foreach (BaseAction action in actions.ToArray())
			{
				if (action.IsDone || action.Step(Time.deltaTime) >= 0f)
				{
					actions.Remove(action);
				}
			}
		}
	}
}
