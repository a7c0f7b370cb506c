/*
 * Drives one physics-enabled drawn stroke. It renders the stroke with a FastLineRenderer styled
 * from a PenBehavior, then turns it into 2D colliders on a Rigidbody2D. Init must run first: it
 * caches the pen, camera and rigidbody (kinematic while drawing), builds the shared renderer
 * properties and obtains a rasterized-mesh collider maker. InitLineRenderer and AddNextPointToLine
 * feed each point both to the renderer and to the collider maker. FinishLine closes the stroke at
 * the mouse, swaps in the collider maker the physics config asks for, builds colliders and hands
 * the body to the simulation. Stop freezes it again.
 */
using System.Collections;
using System.Collections.Generic;
using DigitalRuby.FastLineRenderer;
using Garravel;
using UnityEngine;

public class FastLineRendererController : MonoBehaviour
{
	/// <summary>
	/// Passed to AddCreationTimeSeconds for each started line; at zero it adds no time.
	/// </summary>
	private const float animationTime = 0f;

	public const string TAG_LINE = "line";

	public const string TAG_LINE_DOT = "lineDot";

	public const string MATERIAL_PATH = "Pens/Materials/";

	public const string TEXTURE_PATH = "Pens/Textures/";

	public const string CONFIG_PATH = "Pens/Config/";

	public PhysicsConfig physicsConfig;

	public PhysicsMaterial2D colliderMaterial;

	public FastLineRenderer fastLineRenderer;

	private FastLineRendererProperties fastLineRendererProperties;

	private Rigidbody2D rigidbody2d;

	public DrawLineManager drawLineManager;

	private PenBehavior penBehavior;

	private float radiusSquared;

	private Vector2 lastMousePos = FastLineRendererController.INIT_VECTOR_VALUE;

	/// <summary>
	/// Default only; InitLineRendererProperties replaces it with the pen's radius, and this value
	/// is passed to every collider-maker call.
	/// </summary>
	private float radius = 2.6f;

	/// <summary>
	/// Cap outline points read by ReadColliderConfig, handed to the line-mesh and rasterized-mesh
	/// collider makers before they build colliders.
	/// </summary>
	private List<Vector2> colliderStartConfig = new List<Vector2>();

	private List<Vector2> colliderEndConfig = new List<Vector2>();

	private IColliderMaker colliderMaker;

	private List<Vector3> linePointsOptimised = new List<Vector3>();

	private List<Vector3> linePointsForTriggers = new List<Vector3>();

	private List<Vector3> linePointsForTriggersOptimised = new List<Vector3>();

	/// <summary>
	/// Both axes hold float.MaxValue, far outside any real position; lastMousePos starts at this
	/// value.
	/// </summary>
	public static Vector2 INIT_VECTOR_VALUE = Vector2.one * float.MaxValue;

	public Camera mainCamera
	{
		get;
		private set;
	}

	public void Init(Camera mainCamera, PenBehavior penBehavior)
	{
		this.penBehavior = penBehavior;
		this.rigidbody2d = base.GetComponent<Rigidbody2D>();
		// Kinematic while drawing, so the stroke stays put until FinishLine releases it.
		this.rigidbody2d.isKinematic = true;
		this.mainCamera = mainCamera;
		this.fastLineRenderer.Camera = mainCamera;
		this.InitLineRendererProperties();
		this.colliderMaker = base.gameObject.SafeComponent<RasterizedMeshColliderMaker>();
	}

	public void InitLineRenderer(List<Vector3> initPoints)
	{
		this.fastLineRenderer.enabled = true;
		// Reset runs before StartDrawLine, so a re-initialised controller starts the new stroke on
		// an empty renderer.
		this.fastLineRenderer.Reset();
		this.fastLineRenderer.StartDrawLine(this.fastLineRendererProperties, initPoints, delegate(FastLineRendererProperties _fastLineRendererProperties)
		{
			this.fastLineRendererProperties.AddCreationTimeSeconds(animationTime);
		}, true, false);
		this.fastLineRenderer.colorsArray = this.penBehavior.colorsArray;
		this.fastLineRenderer.distancePerColor = this.penBehavior.colorsArrayOffset;
		this.fastLineRenderer.Apply(false);
		// The starting points are also collected, so the maker's data used later by CalculateMass
		// covers the whole stroke.
		if (this.colliderMaker)
		{
			foreach (Vector3 point in initPoints)
			{
				this.colliderMaker.CollectPoint(point, this.radius);
			}
		}
	}

	/// <summary>
	/// Picks the final collider type from the physics config: hankColliderType when the maker
	/// classifies the stroke as a hank, lineColliderType otherwise. Line length and mass centre are
	/// read from the current maker first. Destroy plus AddComponent yields a fresh maker without
	/// them, so they are copied back with the physics config afterwards.
	/// </summary>
	private void ConstructProperColliderMaker(List<Vector3> linePoints)
	{
		this.colliderMaker.CalculateMass();
		IColliderMaker.ColliderType colliderType = (!this.colliderMaker.IsHank()) ? this.physicsConfig.lineColliderType : this.physicsConfig.hankColliderType;
		float lineLength = this.colliderMaker._lineLength;
		double massCenterX = this.colliderMaker.massCenterX;
		double massCenterY = this.colliderMaker.massCenterY;
		// RasterizedMesh matches no case here, so the maker obtained in Init is kept.
		switch (colliderType)
		{
		case IColliderMaker.ColliderType.Primitive:
			UnityEngine.Object.Destroy(this.colliderMaker);
			this.colliderMaker = base.gameObject.AddComponent<PrimitiveColliderMaker>();
			break;
		case IColliderMaker.ColliderType.LineMesh:
			UnityEngine.Object.Destroy(this.colliderMaker);
			this.colliderMaker = base.gameObject.AddComponent<LineMeshColliderMaker>();
			break;
		}
		this.colliderMaker._lineLength = lineLength;
		this.colliderMaker.massCenterX = massCenterX;
		this.colliderMaker.massCenterY = massCenterY;
		this.colliderMaker.physicsConfig = this.physicsConfig;
		switch (colliderType)
		{
		case IColliderMaker.ColliderType.Primitive:
			// Points are thinned with angle 3 for the colliders, and that thinned list is thinned
			// again with the larger angle 10 for the trigger path.
			linePoints = this.colliderMaker.OptimisePointsWithAngle(linePoints, 3f);
			this.linePointsForTriggers = this.colliderMaker.OptimisePointsWithAngle(linePoints, 10f);
			this.colliderMaker.CreateColliders(linePoints, this.colliderMaterial, this.radius);
			// Triggers are built only when the config's lineTriggersForContinuous flag is set.
			if (this.physicsConfig.lineTriggersForContinuous)
			{
				this.colliderMaker.CreateTriggers(this.linePointsForTriggers, this.radius);
			}
			break;
		case IColliderMaker.ColliderType.LineMesh:
		{
			// The as-cast yields the component just added by AddComponent<LineMeshColliderMaker>,
			// so it is not null here.
			LineMeshColliderMaker lineMeshColliderMaker = this.colliderMaker as LineMeshColliderMaker;
			lineMeshColliderMaker.colliderStartConfig = this.colliderStartConfig;
			lineMeshColliderMaker.colliderEndConfig = this.colliderEndConfig;
			linePoints = this.colliderMaker.OptimisePointsWithAngle(linePoints, 3f);
			this.linePointsForTriggers = this.colliderMaker.OptimisePointsWithAngle(linePoints, 10f);
			this.colliderMaker.CreateColliders(linePoints, this.colliderMaterial, this.radius);
			if (this.physicsConfig.lineTriggersForContinuous)
			{
				this.colliderMaker.CreateTriggers(this.linePointsForTriggers, this.radius);
			}
			break;
		}
		case IColliderMaker.ColliderType.RasterizedMesh:
		{
			// No replacement happened for this type, so this casts the maker from Init. The cap
			// configs are attached before colliders are built.
			RasterizedMeshColliderMaker rasterizedMeshColliderMaker = this.colliderMaker as RasterizedMeshColliderMaker;
			rasterizedMeshColliderMaker.colliderStartConfig = this.colliderStartConfig;
			rasterizedMeshColliderMaker.colliderEndConfig = this.colliderEndConfig;
			linePoints = this.colliderMaker.OptimisePointsWithAngle(linePoints, 3f);
			this.linePointsForTriggers = this.colliderMaker.OptimisePointsWithAngle(linePoints, 10f);
			this.colliderMaker.CreateColliders(linePoints, this.colliderMaterial, this.radius);
			if (this.physicsConfig.lineTriggersForContinuous)
			{
				this.colliderMaker.CreateTriggers(this.linePointsForTriggers, this.radius);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Copies the pen's styling into the renderer. Each material or texture name is optional, and
	/// an empty name leaves the renderer's current asset in place. Start and end caps also load
	/// their collider outlines. Without a round-join sprite, the body texture is reused for joins.
	/// The line colour is the first colorsArray entry when there is one, otherwise lineColor.
	/// </summary>
	private void InitLineRendererProperties()
	{
		this.radius = this.penBehavior.radius;
		this.radiusSquared = this.radius * this.radius;
		if (this.penBehavior.materialName.Length > 0)
		{
			this.fastLineRenderer.Material = (Resources.Load(MATERIAL_PATH + this.penBehavior.materialName, typeof(Material)) as Material);
		}
		if (this.penBehavior.spriteName.Length > 0)
		{
			this.fastLineRenderer.LineTexture = (Resources.Load(TEXTURE_PATH + this.penBehavior.spriteName, typeof(Texture2D)) as Texture2D);
		}
		if (this.penBehavior.startSpriteName.Length > 0)
		{
			this.fastLineRenderer.LineTextureStartCap = (Resources.Load(TEXTURE_PATH + this.penBehavior.startSpriteName, typeof(Texture2D)) as Texture2D);
			this.ReadColliderConfig(this.penBehavior.startSpriteName, ref this.colliderStartConfig);
		}
		if (this.penBehavior.endSpriteName.Length > 0)
		{
			this.fastLineRenderer.LineTextureEndCap = (Resources.Load(TEXTURE_PATH + this.penBehavior.endSpriteName, typeof(Texture2D)) as Texture2D);
			this.ReadColliderConfig(this.penBehavior.endSpriteName, ref this.colliderEndConfig);
		}
		if (this.penBehavior.roundSpriteName.Length > 0)
		{
			this.fastLineRenderer.LineTextureRoundJoin = (Resources.Load(TEXTURE_PATH + this.penBehavior.roundSpriteName, typeof(Texture2D)) as Texture2D);
		}
		else
		{
			this.fastLineRenderer.LineTextureRoundJoin = this.fastLineRenderer.LineTexture;
		}
		this.fastLineRenderer.LineUVXScale = this.penBehavior.uvxScale;
		this.fastLineRendererProperties = new FastLineRendererProperties();
		this.fastLineRendererProperties.Radius = this.radius;
		this.fastLineRendererProperties.LineJoin = FastLineRendererLineJoin.Round;
		Color32[] colorsArray = this.penBehavior.colorsArray;
		this.fastLineRendererProperties.Color = ((colorsArray == null || colorsArray.Length <= 0) ? this.penBehavior.lineColor : (Color)colorsArray[0]);
	}

	/// <summary>
	/// Loads Pens/Config/&lt;name&gt; as JSON and appends each [x, y] pair of its "points" array to
	/// config. A missing asset leaves config unchanged. Points are appended, not replaced, so
	/// reading into the same list twice duplicates them.
	/// </summary>
	private void ReadColliderConfig(string name, ref List<Vector2> config)
	{
		string fileName = CONFIG_PATH + name;
		TextAsset textAsset = (Resources.Load(fileName, typeof(TextAsset)) as TextAsset);
		if (textAsset)
		{
			foreach (int[] item in JsonFx.Json.JsonReader.Deserialize<Dictionary<string, object>>(textAsset.text)["points"] as int[][])
			{
				config.Add(new Vector2(item[0], item[1]));
			}
		}
	}

	/// <summary>
	/// Applied per point so the stroke shows while it is being drawn; the point is also collected
	/// for the mass calculation.
	/// </summary>
	public void AddNextPointToLine(Vector2 nextPoint)
	{
		this.fastLineRenderer.AddNextPointToLine(nextPoint);
		this.fastLineRenderer.Apply(false);
		if (this.colliderMaker)
		{
			this.colliderMaker.CollectPoint(nextPoint, this.radius);
		}
	}

	/// <summary>
	/// The end point is the current mouse position in world space, so call this while the input
	/// still reflects the stroke's end. Colliders are built before the body stops being kinematic,
	/// so it falls with its final shape. Always returns true.
	/// </summary>
	public bool FinishLine(List<Vector3> linePoints, float segmentsOffset)
	{
		this.fastLineRenderer.EndLine(this.mainCamera.ScreenToWorldPoint(Input.mousePosition));
		this.fastLineRenderer.Apply(false);
		this.ConstructProperColliderMaker(linePoints);
		this.rigidbody2d.isKinematic = false;
		return true;
	}

	/// <summary>
	/// Resumes after a zero-second wait, on a later frame, then asks the manager to add a dot at
	/// lastMousePos and to drop this line from its list.
	/// </summary>
	private IEnumerator AddDotAndCleanLine()
	{
		yield return new WaitForSeconds(0f);
		this.drawLineManager.AddDot(this.lastMousePos);
		this.drawLineManager.RemoveLineFromList(this);
		yield break;
	}

	public void Stop()
	{
		// Lets Stop run before Init has cached the rigidbody, or after it was destroyed.
		if (this.rigidbody2d)
		{
			this.rigidbody2d.isKinematic = true;
		}
	}
}
