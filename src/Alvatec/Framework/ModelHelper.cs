/*
 * Name lookups over an XNA model: a recursive depth-first search through a bone's descendants, a
 * linear scan of the meshes, and a bone index lookup with optional case-insensitive matching. Each
 * returns the first match, or null or -1 when nothing matches.
 */
#region Using Statements
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace Alvatec.Framework
{
    public class ModelHelper
    {
		/// <summary>
		/// The search is depth-first and pre-order, and the starting bone's own name is never
		/// compared. For root→A→B and root→C, searching "C" visits A, then B, then C.
		/// </summary>
		public static ModelBone FindNode(ModelBone modelBone, string p)
		{
			ModelBone found = null;
        	for (int nodeIndex=0;nodeIndex<modelBone.Children.Count;nodeIndex++)
	        {
	          	ModelBone node = modelBone.Children[nodeIndex];
	          	// == on strings is an ordinal, case-sensitive comparison.
	          	if (node.Name == p) return node;
	          	found = FindNode(node, p);
	          	if (found != null) return found;
	        }

	        return null;
		}

		public static ModelMesh FindMesh(Model model, string p)
		{
			for (int meshIndex=0;meshIndex<model.Meshes.Count;meshIndex++)
	        {
	          	ModelMesh mesh = model.Meshes[meshIndex];
	          	if (mesh.Name == p) return mesh;
	        }

	        return null;
		}

		/// <summary>
		/// Index of the first bone with that name, or -1.
		/// </summary>
		public static int FindBone(Model model, string name, bool ignoreCase)
		{
			for (int boneIndex = 0; boneIndex < model.Bones.Count; boneIndex++)
			{
				// Ordinal comparison is exact; OrdinalIgnoreCase also matches "Hip" to "HIP"
				// without culture rules.
				if (string.Equals(model.Bones[boneIndex].Name, name, ignoreCase ? System.StringComparison.OrdinalIgnoreCase : System.StringComparison.Ordinal)) return boneIndex;
			}

			return -1;
		}
    }
}
