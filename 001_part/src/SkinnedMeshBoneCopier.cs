/*
 * Lets other renderers share one skinned mesh's skeleton. copyBones gives each target the source's
 * bone transforms and writes the source's bind poses into the target's shared mesh, which changes
 * that mesh for every renderer using it. clearBones sets each target's bone list to null.
 */
using UnityEngine;

public class SkinnedMeshBoneCopier : MonoBehaviour
{
	public SkinnedMeshRenderer sourceMeshRenderer;
	public SkinnedMeshRenderer[] targetMeshRenderers;

	public SkinnedMeshBoneCopier()
	{
	}

	public virtual void copyBones()
	{
		Mesh targetMesh;
		Mesh sourceMesh;
		for (int c1 = 0; c1 < targetMeshRenderers.Length; c1++)
		{
			targetMesh = targetMeshRenderers[c1].sharedMesh;
			sourceMesh = sourceMeshRenderer.sharedMesh;
			targetMesh.bindposes = sourceMesh.bindposes;
			targetMeshRenderers[c1].bones = sourceMeshRenderer.bones;
		}
	}

	public virtual void clearBones()
	{
		int c1;
		c1 = 0;
		SkinnedMeshRenderer[] tempVar_targetMeshRenderers = targetMeshRenderers;
		for (int c2 = tempVar_targetMeshRenderers.Length; c1 < c2; c1++)
			tempVar_targetMeshRenderers[c1].bones = null;
	}
}
