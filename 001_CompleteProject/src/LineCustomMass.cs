/*
 * Sets a line's Rigidbody2D mass from a per-segment mass times the length reported by the object's
 * IColliderMaker, and reports the mass as dirty once that length changes.
 */
using UnityEngine;

public class LineCustomMass : RigidBody2DCustomMass
{
    private const float segmentMassMultiplier = 1f / 2;

    public Rigidbody2D rigid { get; private set; }

    public override bool massIsDirty
    {
        // Stays false while no IColliderMaker is found.
        get { return colliderMaker ? _prevLineLength != _colliderMaker.lineLength : false; }
    }

    private IColliderMaker _colliderMaker;
    
    private float _oneSegmentMass;
    private float _prevLineLength;
    
    public IColliderMaker colliderMaker
    {
        get { if (_colliderMaker == null)
                _colliderMaker = GetComponent<IColliderMaker>(); return _colliderMaker; }
        private set { _colliderMaker = value; }
    }

    private void Awake()
    {
        rigid = GetComponent<Rigidbody2D>();
    }

    public override float GetMass(float minimumTotalMass)
    {
        return _oneSegmentMass;
    }

    public override void SetMass(float oneSegmentMass, float minimumTotalMass, float maximumTotalMass)
    {
        if (colliderMaker)
        {
            _oneSegmentMass = oneSegmentMass;
            _prevLineLength = _colliderMaker.lineLength;
            // Example: 2 per segment and a length of 10 give 2*10*0.5 = 10, which a maximum of 8
            // clamps to 8.
            rigid.mass = Mathf.Min(Mathf.Max(oneSegmentMass * _colliderMaker.lineLength * segmentMassMultiplier, minimumTotalMass), maximumTotalMass);
        }
    }
}
