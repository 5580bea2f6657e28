// Stand-in for NGUI's UIFollowTarget: keeps a UI object over a transform of the game world (floating
// score texts). Each frame the target's position goes through the game camera's viewport into the
// UI camera's; without cameras the object takes the target's position as it is.
using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;

	private void LateUpdate()
	{
		if (target == null)
			return;
		Camera game = gameCamera != null ? gameCamera : Camera.main;
		Camera ui = uiCamera != null ? uiCamera : UICamera.mainCamera;
		Transform t = transform;
		if (game == null || ui == null)
		{
			t.position = target.position;
			return;
		}
		Vector3 viewport = game.WorldToViewportPoint(target.position);
		Vector3 world = ui.ViewportToWorldPoint(new Vector3(viewport.x, viewport.y, 0f));
		Vector3 local = t.parent != null ? t.parent.InverseTransformPoint(world) : world;
		t.localPosition = new Vector3(local.x, local.y, 0f);
	}
}
