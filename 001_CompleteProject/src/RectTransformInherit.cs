/*
 * Keeps this RectTransform on the position and size delta of the nearest parent Canvas. It applies
 * them once in Awake and again on every FixedUpdate, and ExecuteInEditMode makes it run in the
 * editor too. Without a parent Canvas nothing changes.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RectTransformInherit : MonoBehaviour
{
    private RectTransform parentTransform;
    private RectTransform thisTransform;

    void Awake()
    {
        if (parentTransform == null)
        {
            var canvas = gameObject.GetComponentInParent<Canvas>();
            if (canvas)
            {
                parentTransform = canvas.GetComponent<RectTransform>();
            }
        }
    
        thisTransform = GetComponent<RectTransform>();

        AssignSize();
    }

	void FixedUpdate ()
	{
        AssignSize();
	}

    private void AssignSize()
    {
        if (thisTransform && parentTransform)
        {
            thisTransform.position = parentTransform.position;

            thisTransform.sizeDelta = parentTransform.sizeDelta;
        }
    }
}
