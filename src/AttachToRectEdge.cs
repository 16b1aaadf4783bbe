/*
 * Each frame, moves this object's RectTransform so its pivot sits on the chosen edge of the target
 * rect, centred along that edge and pushed outward by padding, while keeping its own z. Start must
 * run first, because it caches the RectTransform and the corner buffer that Update reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class AttachToRectEdge : MonoBehaviour {
    public enum Edge {
        Left,
        Right,
        Top,
        Bottom
    }

    [SerializeField]
    private Edge edge = Edge.Bottom;

    [SerializeField]
    private RectTransform target = null;

    [SerializeField]
    private float padding = 0f;

    private RectTransform rectTransform = null;

    /// <summary>
    /// Reused buffer for GetWorldCorners, which fills it as bottom-left, top-left, top-right,
    /// bottom-right; the switch below indexes it in that order.
    /// </summary>
    private Vector3[] worldCorners = null;

    void Start () {
        rectTransform = GetComponent<RectTransform>();
        worldCorners = new Vector3[4];
	}
	
	void Update () {
		// Skips when no target is set or when the target is this object itself.
		if (target != null && target != rectTransform) {
            target.GetWorldCorners(worldCorners);
            float posX = 0;
            float posY = 0;
            switch (edge) {
                case Edge.Left: {
                    // Example: target corners spanning x 100 to 300 and y 50 to 150 with padding
                    // 10 give Left = (90, 100).
                    posX = worldCorners[0].x - padding;
                    posY = (worldCorners[0].y + worldCorners[1].y) / 2;
                    break;
                }
                case Edge.Right: {
                    posX = worldCorners[2].x + padding;
                    posY = (worldCorners[2].y + worldCorners[3].y) / 2;
                    break;
                }
                case Edge.Top: {
                    posX = (worldCorners[1].x + worldCorners[2].x) / 2;
                    posY = worldCorners[1].y + padding;
                    break;
                }
                case Edge.Bottom: {
                    posX = (worldCorners[0].x + worldCorners[3].x) / 2;
                    posY = worldCorners[3].y - padding;
                    break;
                }
            }
            var position = new Vector3(posX, posY, rectTransform.position.z);
            // Writes only on change, so a target that hasn't moved causes no transform update.
            if (rectTransform.position != position) {
                rectTransform.position = position;
            }
        }
	}
}
