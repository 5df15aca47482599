using UnityEngine;

/// <summary>
/// Restricts this camera's rendering to the part of the screen that lies between two transforms,
/// as seen by the source camera, and scales its orthographic size to match.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;
	
	Camera mCam;

	void Start ()
	{
		mCam = camera;
		if (sourceCamera == null) sourceCamera = Camera.main;
	}
	
	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so bottomRight gives the lower edge. Example: tl (100,800),
			// br (540,200) on 640x960 gives rect (0.156, 0.208, 0.688, 0.625).
			Rect rect = new Rect(tl.x / Screen.width,
								 br.y / Screen.height, 
								 (br.x - tl.x) / Screen.width,
								 (tl.y - br.y) / Screen.height);
			
			// Scaling by rect height keeps world units per pixel the same as fullSize over the
			// whole screen.
			float adjustedFullSize = fullSize * rect.height;
			
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != adjustedFullSize) mCam.orthographicSize = adjustedFullSize;
		}
	}
}
