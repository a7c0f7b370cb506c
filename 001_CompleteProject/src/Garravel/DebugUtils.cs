/*
 * Logs errors or warnings when a condition fails or a reference is null, naming the offending
 * object by its path in the scene hierarchy. Methods marked Conditional are removed at their call
 * sites, arguments included, unless DEBUG or UNITY_EDITOR is defined. WarningNull carries no such
 * attribute and runs in every build.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Garravel{
	/// <summary>
	/// It has some assert that only work on debug mode.
	/// </summary>
	public class DebugUtils
	{
		[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
		public static void Assert(bool condition, string message = "")
		{
			if (!condition) {
				Debug.LogError ( "Condition fail. " + message);
			}
		}

		[Conditional("UNITY_EDITOR"), Conditional("DEBUG")]
		public static void Warning(bool condition, string message = "")
		{
			if (!condition) {
				Debug.LogWarning ( "Condition fail. " + message);
			}
		}

		[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
		public static void AssertNull(object obj, string message = "")
		{
			if (obj == null) {
				Debug.LogError("Null reference. " + message);
			}
		}

		public static void WarningNull(object obj, string message = "")
		{
			if (obj == null) {
				Debug.LogWarning("Null reference. " + message);
			}
		}

		[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
		public static void AssertInspectorVariableObject(object variable, object obj, string variableName, string message = "")
		{
			if (variable == null) {
				Debug.LogError("Required variable '" + variableName + "' was not set in object: " + GetNameInHierarchy(obj) + ". " + message);
			}
		}

		[Conditional("DEBUG"), Conditional("UNITY_EDITOR")]
		public static void WarningInspectorVariableObject(object variable, object obj, string variableName, string message = "")
		{
			if (variable == null) {
				Debug.LogWarning("Required variable '" + variableName + "' was not set in object: " + GetNameInHierarchy(obj) + ". " + message);
			}
		}

		/// <summary>
		/// Transforms and GameObjects give their hierarchy path, a MonoBehaviour adds its name
		/// after its transform's path, and anything else, null included, gives "(null)".
		/// </summary>
		public static string GetNameInHierarchy(object obj)
		{
			if (obj is Transform) {
				return GetNameFromTransform((Transform) obj);
			} else if (obj is GameObject) {
				return GetNameFromTransform(((GameObject) obj).transform);

			} else if (obj is MonoBehaviour) {
				MonoBehaviour monoBehaviourObj = (MonoBehaviour) obj;
				return GetNameInHierarchy(monoBehaviourObj.transform) + "(component '" + monoBehaviourObj.name + "')";

			}  else {
				return "(null)";
			}
		}

		private static string GetNameFromTransform(Transform t)
		{
			string name = string.Empty;
			// Walks up to the root, prepending each name, so Leaf under Child under Root yields
			// 'Root' > 'Child' > 'Leaf'.
			for (; ; ) {
				name = "'" + t.name + "'" + name;
				t = t.parent;
				if (t != null) {
					name = " > " + name;
				} else {
					break;
				}
			}
			return name;
		}
	}
}
