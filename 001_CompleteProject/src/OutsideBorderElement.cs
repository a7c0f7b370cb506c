/*
 * Places an off-screen trigger box next to the play area and reacts to what enters it. Tagged dots
 * are reported through the collision event, and loose line dots are destroyed at once. Lines are
 * destroyed only after they drift far off screen. Adjust sizes the box from the screen resolution
 * on Start, and line removal keeps rescheduling itself through delayed calls.
 */
using System.Collections.Generic;
using UnityEngine;
using Garravel;

public class OutsideBorderElement : MonoBehaviour {
    public Vector2 posAnchor;
    public delegate void OutsideBorderDelegate(DotController dot);
    static Dictionary<string, int> qx;

    public event OutsideBorderDelegate collision;
    public float offset = 4;

    void Start() {
        Adjust();
    }

    void Adjust() {
        var col = this.SafeComponent<BoxCollider2D>();
        if (col) {
            float width = Screen.width;
            float height = Screen.height;

            // The longer screen side goes in x, and the pair is scaled by 768 / Screen.height; for
            // 1920x1080 this gives (1365.3, 768).
            Vector2 res = new Vector2(Mathf.Max(width, height), Mathf.Min(width, height));
            Vector2 size = res * 768 / height;

            Vector2 unscaledSize = size;

            size.Scale(posAnchor);

            transform.localPosition = Vector3.zero;
            // posAnchor picks the side. With (1, 0) and offset 4, the box centers at x = 1369.3,
            // which is one full box width from the local origin plus the margin.
            col.offset = size + posAnchor * offset;
            col.size = unscaledSize;
            col.isTrigger = true;
        }
    }

    void OnTriggerEnter2D(Collider2D coll) {
        switch (coll.gameObject.tag) {
            case DotController.TAG_DOT:
                if (collision != null) {
                    //捕获了点
                    collision(coll.GetComponent<DotController>());
                }
                break;
            case FastLineRendererController.TAG_LINE:
                var lineCon = coll.GetComponent<FastLineRendererController>();
                // The line collider may sit on a child object, so the controller is looked up on
                // the parent as a fallback.
                if (lineCon == null) {
                    lineCon =
                        coll.transform.parent.GetComponent<FastLineRendererController>();
                }

                if (lineCon) {
                    var lineGo = lineCon.gameObject;

                    if (lineGo.tag == FastLineRendererController.TAG_LINE) {
                        Camera cam = Camera.main;
                        Rigidbody2D rigid = lineGo.GetComponent<Rigidbody2D>();
                        if (cam != null && rigid) {
                            TryDestroyLine(lineGo, cam, rigid);
                        }
                    }
                }

                break;
            case FastLineRendererController.TAG_LINE_DOT:
                Destroy(coll.gameObject);
                break;
        }
    }

    private static void TryDestroyLine(GameObject lineGo, Camera cam, Rigidbody2D rigid) {
        if (cam == null || rigid == null)
            return;

        if (CheckIsOutside(cam, rigid)) {
            Destroy(lineGo);
            return;
        }

        // The line is not far enough out yet, so this retries after 2.5 to 3.5 seconds. The null
        // check above ends the loop once the camera or rigidbody has been destroyed.
        Delayed.Call(3 + UnityEngine.Random.Range(-0.5f, 0.5f),
            () => { TryDestroyLine(lineGo, cam, rigid); }, null);
    }

    static bool CheckIsOutside(Camera cam, Rigidbody2D rigid) {
        var screenPoint = (Vector2)cam.WorldToScreenPoint(rigid.worldCenterOfMass);
        var screenSize = new Vector2(Screen.width, Screen.height);
        // Outside means more than one screen size past an edge; for a 1920-wide screen that is x
        // <= -1920 or x >= 3840.
        if (screenPoint.x <= -screenSize.x || screenPoint.x >= 2 * screenSize.x || screenPoint.y <= -screenSize.y || screenPoint.y >= 2 * screenSize.y) {
            return true;
        }

        return false;
    }
}
