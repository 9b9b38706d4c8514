/*
 * Turns pointer drags on this UI object into player movement, following one pointer at a time. The
 * first pointer down claims the drag, and other pointers are ignored until that one lifts. Each
 * drag step moves the player by the world-space change since the last step, multiplied by
 * moveMultiple.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerMoveInput : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler {
    [SerializeField]
    private float moveMultiple = 1.5f;
    private Camera cam;
    private Player player;
    private Vector2 lastPos;
    private Vector2 curPos;
    private int curPointerId;
    private const int DefaultCurPointerId = -1;
    private void Start() {
        cam = Camera.main;
        player = GameSystem.Instance.Player;
        curPointerId = DefaultCurPointerId;
        GameSystem.Instance.GameWinEvent += OnGameWin;
    }
    private void OnDestroy() {
        if (GameSystem.Instance != null) {
            GameSystem.Instance.GameWinEvent -= OnGameWin;
        }
    }

    public void OnPointerDown(PointerEventData eventData) {
        // A negative id means that no pointer has claimed the drag.
        if (curPointerId < 0) {
            curPointerId = eventData.pointerId;
        }
        if (eventData.pointerId != curPointerId) {
            return;
        }
        lastPos = ScreenPosToWorld(eventData.position);
    }
    public void OnDrag(PointerEventData eventData) {
        if (eventData.pointerId != curPointerId) {
            return;
        }
        curPos = ScreenPosToWorld(eventData.position);
        // Example: a drag from (0,0) to (0.2,0.1) in world space sends an offset of (0.3,0.15)
        // with the default multiple.
        player.Move((curPos - lastPos) * moveMultiple);
        lastPos = curPos;
    }

    public void OnPointerUp(PointerEventData eventData) {
        if (eventData.pointerId != curPointerId) {
            return;
        }
        // Releasing the claim lets the next pointer down take over.
        curPointerId = DefaultCurPointerId;
    }
    private Vector2 ScreenPosToWorld(Vector2 pos) {
        return cam.ScreenToWorldPoint(pos);
    }
    private void OnGameWin() {
        enabled = false;
    }
}
