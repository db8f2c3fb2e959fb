/*
 * A mesh paired with a centroid point, held as a plain value.
 */
using UnityEngine;

namespace Exploder.Core
{
	public struct CutterMesh
	{
		public Mesh mesh;
		public Vector3 centroid;
	}
}
