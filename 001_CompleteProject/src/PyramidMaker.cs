/*
 * Builds a stepped pyramid of prefab copies under parent when the object wakes, or on demand from
 * the context menu.
 */
using Ktools;
using UnityEngine;

public class PyramidMaker : MonoBehaviour
{
    public PhysicsConfig physicsConfig;
    public GameObject prefab;
    public Transform parent;
    public int amount = 2;
    public Vector2 sizeMargin = Vector2.zero;

    void Awake()
    {
        CreatePyramid();
    }

    void Update()
    {

    }

    [ContextMenu("Create Pyramid")]
    void CreatePyramid()
    {
        // Each cell is 20 by 20 units plus sizeMargin.
        Vector2 itemSize = Vector2.one * 20f + sizeMargin;
        Vector3 position = transform.localPosition;

        parent.transform.localPosition = Vector3.zero;
        // Row count is always odd: amount 2 gives 5 rows, holding 5, 4, 3, 2 and 1 items from
        // bottom to top.
        int count = (amount * 2) + 1;
        for (int i = 0; i < count; i++)
        {
            int inLineAmount = count - i;
            // Offsets the row's first item so the row is centred on position.x. With 5 items,
            // deltaHalf is 2, so the row starts two cell widths to the left; with 1 item it is 0.
            float deltaHalf = inLineAmount * 0.5f - 0.5f;
            // Row i sits (i + 0.5) cell heights above position.y, so the bottom row's centres are
            // half a cell up.
            Vector2 newPosition = new Vector2(position.x - deltaHalf * itemSize.x, position.y + (i + 0.5f) * itemSize.y);
            for (int j = 0; j < inLineAmount; j++)
            {
                GameObject go = GameObject.Instantiate(prefab);
                go.transform.parent = parent;
                go.transform.localPosition = newPosition;
                go.transform.localScale = prefab.transform.localScale;
                go.transform.localRotation = prefab.transform.localRotation;
                go.SetActive(true);
                // Each copy takes the prefab's scale and rotation, is activated, and gets the
                // physics line settings before the next one is placed one cell width to the right.
                physicsConfig.ApplyLineSettings(go);
                newPosition += Vector2.right * itemSize.x;
            }
        }
    }
}
