/*
 * Shows a pen sprite that follows the pointer, swaying gently when active and shaking red when
 * inactive. Init must run before Show or Update, because it sets the draw manager, the rect
 * transform and the original rotation they rely on.
 */
using DG.Tweening;
using Garravel;
using UnityEngine;
using UnityEngine.UI;

public class PencilController: MonoBehaviour
{
    public Image _image;
    public GameObject pencil;
    private RectTransform _rectTransform;
    private DrawLineManager _drawLineManager;
    private bool _active;
    Transform imageTransform;
    Quaternion originalRotation;
    Garravel.ActionHolder pencilAction;
    
    public void Init(DrawLineManager drawLineManager)
    {
        _drawLineManager = drawLineManager;
        _rectTransform = pencil.GetComponent<RectTransform>();
        // The sprite is loaded from Resources under Pens/ using the active pen model's genericView
        // name.
        _image.sprite =Resources.Load("Pens/"+DataBank.userModel.ActivePenModel.genericView,typeof(Sprite)) as Sprite;
        imageTransform = _image.transform;
        originalRotation = imageTransform.localRotation;
    }

    public void Show()
    {
        _active = true;
        pencil.SetActive(true);
        StartIdleAction();
    }

    public void Hide()
    {
        pencil.SetActive(false);
        _active = false;
        pencilAction.CancelAction();

    }
    void Update()
    {
        if (!_active)
            return;
        // The mouse position is converted with the draw manager's camera, and the Vector2 cast
        // drops depth so z becomes zero.
        _rectTransform.position =(Vector2)_drawLineManager.mainCamera.ScreenToWorldPoint(Input.mousePosition);
        
    }

    public void SetActive()
    {
        _image.color = Color.white;
        // Restores the rest rotation that the warning shake may have left behind before idling
        // again.
        imageTransform.localRotation = originalRotation;
        StartIdleAction();
    }

    public void SetInactive()
    {
        _image.color = Color.red;
        StartWarningAction();
    }

    void StartWarningAction() {
        // Each start cancels the running action first, so only one looping animation drives the
        // image; this one rocks between ±2 degrees every 0.1 seconds.
        pencilAction.CancelAction();
        pencilAction.StartAction(Garravel.RepeatForever.Get(Garravel.Sequence.Get(
            Garravel.RotateQuaternionSpherically.Get(Quaternion.Euler(Vector3.forward * 2), .1f),
            Garravel.RotateQuaternionSpherically.Get(Quaternion.Euler(Vector3.back * 2), .1f)
        )), imageTransform.gameObject);
    }


    void StartIdleAction() {
        pencilAction.CancelAction();
        pencilAction.StartAction(Garravel.RepeatForever.Get(Garravel.Sequence.Get(
            Garravel.RotateQuaternionSpherically.Get(Quaternion.Euler(new Vector3(0, 0, -30)), .3f),
            Garravel.RotateQuaternionSpherically.Get(Quaternion.Euler(new Vector3(0, 0, -38)), .3f)
        )), imageTransform.gameObject);

    }


    void OnDestroy()
    {
        pencilAction.CancelAction();
    }
    
}
