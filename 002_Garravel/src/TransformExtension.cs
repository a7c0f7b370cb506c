/*
 * Extension and static helpers for Unity Transforms: setters that write only when the value
 * differs, hierarchy searches and visitors that recurse depth-first through children, and bulk
 * destruction of children or of name-matched objects. Searches check a node before its children
 * and return the first hit, so a match on the root wins over descendants. RecurentRemoveByName
 * collects matches with a private recursive helper and only then destroys them, using Destroy in
 * play mode and DestroyImmediate otherwise.
 */
using UnityEngine;
using System.Collections.Generic;


namespace Garravel
{
public static class TransformExtension
{
	public static void SetPositionChecked (this Transform transform, Vector3 value)
	{
		Vector3 v = transform.position;
		// Comparing first skips the write when equal; Unity's Vector3 inequality is approximate,
		// so tiny differences are skipped too.
		if (v != value)
		{
			transform.position = value;
		}
	}
	public static void SetLocalPositionChecked (this Transform transform, Vector3 value)
	{
		Vector3 v = transform.localPosition;
		if (v != value)
		{
			transform.localPosition = value;
		}
	}
	public static void SetRotationChecked (this Transform transform, Quaternion value)
	{
		Quaternion quat = transform.rotation;
		// Unity's Quaternion inequality is also approximate, so near-identical rotations leave the
		// transform untouched.
		if (quat != value)
		{
			transform.rotation = value;
		}
	}
	public static void SetLocalRotationChecked (this Transform transform, Quaternion value)
	{
		Quaternion quat = transform.localRotation;
		if (quat != value)
		{
			transform.localRotation = value;
		}
	}
	public static void SetLocalScaleChecked (this Transform transform, Vector3 value)
	{
		Vector3 v = transform.localScale;
		if (v != value)
		{
			transform.localScale = value;
		}
	}
	public static void SetParentWithoutLoosingLocalTransforms(this Transform transform, Transform parent)
	{
		// Passing false keeps local position, rotation and scale, so world placement follows the
		// new parent; the check skips reparenting to the current parent.
		if (transform.parent != parent)
		{
			transform.SetParent(parent, false);
		}
	}
	public static void ApplyTransformFrom(this Transform transform, Transform source)
	{
		// Only local values are copied, so world placement matches source's only when both parents
		// place them alike.
		transform.localPosition = source.localPosition;
		transform.localRotation = source.localRotation;
		transform.localScale = source.localScale;
	}
	public static Transform FindInHierarchyByName (this Transform transform, string name)
	{
		// The name match is exact and case-sensitive; recursion is depth-first, so the first match
		// in child order wins, and null means no match.
		if (transform.name.Equals(name))
		{
			return transform;
		}
		else
		{
			foreach (Transform tChild in transform)
			{
				Transform tFound = tChild.FindInHierarchyByName(name);
				// Unity's implicit bool is false for null or destroyed objects.
				if (tFound)
				{
					return tFound;
				}
			}
		}
		return null;
	}
	
	public static void VisitHirarchy (this Transform transform, System.Action<Transform> action)
	{
		// Pre-order: the root itself is visited first, then each child subtree in order.
		action(transform);
		foreach (Transform tChild in transform)
		{
			VisitHirarchy(tChild, action);
		}
	}

	public static void VisitHierarchyByName (this Transform transform, System.Action<Transform> action, string name)
	{
		// Unlike FindInHierarchyByName, this keeps descending after a match, so nested nodes with
		// the same name also get the action.
		if (transform.name.Equals(name))
		{
			action(transform);
		}
		foreach (Transform tChild in transform)
		{
			VisitHierarchyByName(tChild, action, name);
		}
	}

	public static void VisitComponentInHierarchy<T>(this Transform transform, System.Action<T> action) where T : Component
	{
		// One list is reused for every node and cleared before each fill, avoiding a new list per
		// node.
		List<T> components = new List<T>();
		VisitHirarchy(transform, (Transform child)=>{
					components.Clear();
					child.GetComponents<T>(components);
					for (int i =0, imax = components.Count; i < imax; i++)
					{
						action(components[i]);
					}
				});
	}
	
	public static void VisitChildsInNamesOrder(this Transform transform, System.Action<Transform> action, System.StringComparison comparisonMethod)
	{
		List<Transform> ts = new List<Transform>(transform.childCount);
		foreach(Transform t in transform)
		{
			ts.Add(t);
		}
		// Only direct children are sorted, by name with the given comparison; List.Sort is not
		// stable, so children with equal names may come in any order.
		ts.Sort((Transform x, Transform y) =>{return string.Compare(x.name, y.name, comparisonMethod);});
		for (int i=0,imax = ts.Count; i < imax; i++)
		{
			action(ts[i]);
		}
	}

	/// <summary>
	/// Not an extension method, so it is called through the class; it walks from t itself up to the
	/// root and returns the nearest match, or null when t is null or nothing matches.
	/// </summary>
	public static T FindInParents<T>(Transform t) where T : Component
	{
		Transform _transform = t;
		while (_transform != null)
		{
			T tempComponent = _transform.GetComponent<T>();
			if (tempComponent != null)
			{
				return tempComponent ;
			}
			_transform = _transform.parent;
		}
		return null;
	}

	/// <summary>
	/// Also not an extension; it checks t itself first, then children depth-first, and t must not
	/// be null.
	/// </summary>
	public static T FindInHierarchy<T>(Transform t) where T : Component
	{
		T temp = t.GetComponent<T>();
		if (temp != null) return temp;
		
		foreach (Transform tChild in t)
		{
			temp = FindInHierarchy<T>(tChild);
			if (temp != null) return temp;
		}
		
		return null;
	}

	public static void DestroyAllChilds(this Transform transform)
	{
		// Children are copied to a list first so destruction does not change the hierarchy being
		// enumerated.
		List<Transform> childs = new List<Transform>();
		foreach (Transform child in transform)
		{
			childs.Add(child);
		}
		for (int i = 0, len = childs.Count; i < len; i++)
		{
			Transform child = childs[i];
			// Skips entries that already compare as destroyed.
			if ((child))
				Object.Destroy(child.gameObject);
		}
		childs.Clear();
	}

	public static void DestroyAllChildsImmediate(this Transform transform)
	{
		// The copy matters here because DestroyImmediate detaches each child at once.
		List<Transform> childs = new List<Transform>();
		foreach (Transform child in transform)
		{
			childs.Add(child);
		}
		for (int i = 0, len = childs.Count; i < len; i++)
		{
			Transform child = childs[i];
			if ((child))
				Object.DestroyImmediate(child.gameObject);
		}
		childs.Clear();
	}


	public static void RecurentRemovePrefabClones(this Transform transform)
	{
		// The search ignores case, so Unity's "(Clone)" suffix matches.
		RecurentRemoveByName(transform, "(clone)");
	}
	
	public static void RecurentRemoveByName(this Transform transform, string text )
	{
		List<Transform> toRemove = new List<Transform>();
		// An empty text matches every name, so the root itself is collected.
		RecurentUpdateListToRemove(transform, toRemove, text);
		for (int i = 0, imax = toRemove.Count; i < imax; i++)
		{
			Transform tr = toRemove[i];
			// Skips entries that already compare as null, such as destroyed objects.
			if (tr != null)
			{
				if (Application.isPlaying)
				{
					Object.Destroy(tr.gameObject);
				}
				else
				{
					Object.DestroyImmediate(tr.gameObject);
				}
			}
		}
	}

	private static void RecurentUpdateListToRemove(Transform container, List<Transform> toRemove, string text)
	{
		// Descent stops at a match, since destroying a node takes its children too; only the
		// topmost match on each branch is collected.
		if (container.name.IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0)
		{
			toRemove.Add(container);
			return;
		}
		foreach (Transform child in container)
		{
			RecurentUpdateListToRemove(child, toRemove, text);
		}
	}
}
}
