using UnityEngine;

/// <summary>
/// Change render queue of the material shared by this object's renderer.
/// </summary>

[ExecuteInEditMode]
public class SZUIRenderQueue : MonoBehaviour
{
	public bool runOnlyOnce = false;
	public int renderQueue = 3000;

	void Start ()
	{
	}
	
	void Update ()
	{
		// Changes the shared material, so every object using it gets this queue.
		if (renderer != null && renderer.sharedMaterial != null)
			renderer.sharedMaterial.renderQueue = renderQueue;

		if (runOnlyOnce && Application.isPlaying)
			enabled = false;
	}

}
