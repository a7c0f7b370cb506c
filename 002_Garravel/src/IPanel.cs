/*
 * Panel contract with a settable depth and a normal-generation flag.
 */
using UnityEngine;

namespace Garravel
{
	public interface IPanel
	{
		int depth { get; set; }
		bool GenerateNormals { get; set; }
	}
}
