/*
 * Pushes PhysicsConfig values onto the scene's colliders every frame. These are the main and
 * default-material settings, the dot colliders, the effectors on level-builder objects, and every
 * line handed out by the pool. When a setting changes, the affected colliders are disabled and
 * re-enabled. Lines are tracked from the pool's get event and are also reapplied on the
 * "finishDraw" event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Evt;

public class PhysicsManager : MonoBehaviour
{
	public PhysicsConfig physicsConfig;
	public PhysicsMaterial2D defaultMaterial;
	public Collider2D[] dotColliders;
	GameObject[] dotGameObjects;
	
	GamePoolManager pool;
	LevelBuilder builder;
	
	HashSet<GameObject> lines = new HashSet<GameObject>();

	void Awake ()
	{
		pool = GetComponent<GamePoolManager> ();
		builder = GetComponent<LevelBuilder> ();
		// pool and builder are optional. Without the pool no lines are tracked, and without the
		// builder the effector updates are skipped.
		if (pool) {
			pool.onGetLineEvent += OnGetLine;
		}
		
		EvtBase<EvtDelegate<GameObject> >.Register("finishDraw", OnFinishDrawLine);
	}
	
	void Start ()
	{
		dotGameObjects = new GameObject[dotColliders.Length];
		for (int i = 0; i < dotColliders.Length; i++)
			dotGameObjects[i] = dotColliders[i].gameObject;
		
		physicsConfig.ApplyMainSettings ();
		UpdateSettings ();
	}

	void Update ()
	{
		UpdateSettings ();

	}

	void OnDestroy(){
		if (pool) {
			pool.onGetLineEvent -= OnGetLine;
		}
		EvtBase<EvtDelegate<GameObject> >.Unregister("finishDraw", OnFinishDrawLine);
	}

	void UpdateSettings ()
	{
		physicsConfig.ApplyMainSettings ();
		
		physicsConfig.ApplyDefaultSettings (defaultMaterial);

		bool changedAnything = false;
		// A single dot that reports a change makes every dot collider get toggled, not only the
		// one that changed.
		for (int i = 0; i < dotGameObjects.Length; i++) {
			if (physicsConfig.ApplyDotSettings (dotGameObjects [i]))
				changedAnything = true;			
		}
		if (changedAnything)
			ForcePerformChangesAtRuntime (dotGameObjects);
		
		changedAnything = false;
		if (builder) {
			foreach (GameObject go in builder.GetAllObjects) {
				AreaEffector2D ae2d = go.GetComponent<AreaEffector2D> ();
				if (ae2d) {
					if (physicsConfig.ApplyAreaEffectorSettings (ae2d))
						changedAnything = true;
				}

				SurfaceEffector2D se2d = go.GetComponent<SurfaceEffector2D> ();
				if (se2d) {
					if (physicsConfig.ApplyAreaEffectorSettings (se2d))
						changedAnything = true;
				}
			}
			if (changedAnything)
				ForcePerformChangesAtRuntime (builder.GetAllObjects);
		}

		// A pooled line handed out again is not added twice, because a HashSet ignores duplicates.
		foreach (GameObject line in lines) {
			if (physicsConfig.ApplyLineSettings (line))
				ForcePerformChangesAtRuntime (line);
		}
	}
	
	void ForcePerformChangesAtRuntime (IEnumerable collection)
	{
		foreach (var item in collection) {
			ForcePerformChangesAtRuntime (item as GameObject);
		}
	}
	
	void ForcePerformChangesAtRuntime (GameObject go)
	{
		// The Unity null check skips destroyed objects and items that `as` turned into null.
		if (go) {
			Collider2D col = go.GetComponent<Collider2D> ();
			// Turning the collider off and on makes the new settings take effect. Colliders that
			// are already disabled are left alone.
			if (col && col.enabled) {
				col.enabled = false;
				col.enabled = true;
			}
		}
	}

	void OnGetLine (GameObject line)
	{
		lines.Add (line);
		if (physicsConfig.ApplyLineSettings (line))
			ForcePerformChangesAtRuntime (line);
	}
	
	void OnFinishDrawLine (GameObject line)
	{
		if (physicsConfig.ApplyLineSettings (line))
			ForcePerformChangesAtRuntime (line);
	}
}
