/*
 * Switches this object's Rigidbody2D between discrete and continuous collision detection. Awake
 * and Start set the mode from the current speed, and each FixedUpdate then compares squared speed
 * with squared thresholds, leaving a band between min and max where the mode stays as it is. When
 * lineTriggersForContinuous is set, a detector flagged continuous by speed whose trigger meets
 * another "line"-tagged detector that is not flagged pushes that detector into continuous mode.
 * Each push is recorded in forceContinuousSources and counted in forceContinuous, and it is undone
 * after 0.1 s, on trigger exit, or on collision. While any push remains, SwitchToDiscrete does
 * nothing, and IsHank blocks both pushes and the switch itself.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Rigidbody2D))]
public class CollisionDetectorController : MonoBehaviour {

    /// <summary>
    /// Caps speed-driven switches: the first time speed exceeds max, amountOfSwitches is 0, so 0
    /// &lt; 1 sets the flag and the switch raises the count to 1. From then on 1 &lt; 1 leaves the
    /// flag false.
    /// </summary>
    private const int maxAmountOfSwitches = 1;
    [System.NonSerialized, HideInInspector]
    public float hank;
    [System.NonSerialized, HideInInspector]
    public float hankCoutoff = 10f;
    [System.NonSerialized, HideInInspector]
    public float hankLineLengthCoutoff = 200f;
    [System.NonSerialized, HideInInspector]
    public float lineLength;
    [System.NonSerialized, HideInInspector]
    public bool lineTriggersForContinuous;

	/// <summary>
	/// The defaults give squared thresholds of 6400 and 14400, so a speed of 100 (squared 10000)
	/// keeps whichever mode is current.
	/// </summary>
	private float _switchVelocityMin = 80, _switchVelocityMax = 120;
    /// <summary>
    /// Kept by the setters, which Awake runs with the thresholds it starts with.
    /// </summary>
    private float sqrSwitchVelocityMin, sqrSwitchVelocityMax;
    public float switchVelocityMin {
        get { return _switchVelocityMin; }
        set { _switchVelocityMin = value; sqrSwitchVelocityMin = value * value; }
    }

    public float switchVelocityMax {
        get { return _switchVelocityMax; }
        set { _switchVelocityMax = value; sqrSwitchVelocityMax = value * value; }
    }

    private Dictionary<CollisionDetectorController, float> forceContinuousSources = new Dictionary<CollisionDetectorController, float>(64);
    private Rigidbody2D rigid;
    private int amountOfSwitches;
    private int forceContinuous;
    private bool _shouldBeContinuousBecauseSpeed;
    [System.NonSerialized, HideInInspector]
    public List<GameObject> triggerColliders;
    private bool shouldBeContinuousBecauseSpeed
    {
        get { return _shouldBeContinuousBecauseSpeed; }
        // Calls SetActive on triggerColliders only when the value actually changes. With a null
        // list the flag is still stored.
        set
        {
            if (triggerColliders != null)
            {
                if (value && !_shouldBeContinuousBecauseSpeed)
                {
                    foreach (var go in triggerColliders)
                    {
                        go.SetActive(true);
                    }
                }
                else if (!value && _shouldBeContinuousBecauseSpeed)
                {
                    foreach (var go in triggerColliders)
                    {
                        go.SetActive(false);
                    }
                }
            }
            _shouldBeContinuousBecauseSpeed = value;

        }
    }

    /// <summary>
    /// Both comparisons are strict: with the defaults, hank 11 and lineLength 250 give true, while
    /// lineLength exactly 200 gives false.
    /// </summary>
    public bool IsHank() {
        return hank > hankCoutoff && lineLength > hankLineLengthCoutoff;
    }

    private void Awake() {

        // Runs the setters on the field defaults so the squared copies exist before any velocity
        // check reads them.
        switchVelocityMin = _switchVelocityMin;
        switchVelocityMax = _switchVelocityMax;
        if (switchVelocityMin < 0) {
            switchVelocityMin = 0;
        }

        if (switchVelocityMax < 0) {
            switchVelocityMax = 0;
        }

        // Keeps min ≤ max by swapping them. Values closer than 0.1 get max = min + 1, so 80 and
        // 80.05 become 80 and 81 and the band keeps some width.
        if (switchVelocityMin > switchVelocityMax) {
            float old = switchVelocityMax;
            switchVelocityMax = switchVelocityMin;
            switchVelocityMin = old;
        } else if (Mathf.Abs(switchVelocityMin - switchVelocityMax) < 0.1f) {
            switchVelocityMax = switchVelocityMin + 1;
        }

        // rigid must be assigned before ForceSwitchWithVelocity reads its velocity.
        rigid = GetComponent<Rigidbody2D>();
        ForceSwitchWithVelocity();
    }

    void Start() {
        ForceSwitchWithVelocity();
    }

    void FixedUpdate() {
        TrySwitchWithVelocity();
    }

    /// <summary>
    /// Ignores the current mode and sets it from speed alone. A speed inside the band changes
    /// nothing.
    /// </summary>
    void ForceSwitchWithVelocity() {
        float sqrMag = rigid.velocity.sqrMagnitude;
        if (sqrMag > sqrSwitchVelocityMax) {
            shouldBeContinuousBecauseSpeed = amountOfSwitches < maxAmountOfSwitches;
            SwitchToContinuous();
        } else if (sqrMag < sqrSwitchVelocityMin) {
            shouldBeContinuousBecauseSpeed = false;
            SwitchToDiscrete();
        }
    }

    void TrySwitchWithVelocity() {
        float sqrMag = rigid.velocity.sqrMagnitude;
        // Tests only the exit condition of the current mode. In Discrete mode below max, a
        // leftover speed flag is cleared, which also deactivates triggerColliders.
        switch (rigid.collisionDetectionMode) {
            case CollisionDetectionMode2D.Continuous:
                if (sqrMag < sqrSwitchVelocityMin) {
                    shouldBeContinuousBecauseSpeed = false;
                    SwitchToDiscrete();
                }
                break;
            case CollisionDetectionMode2D.Discrete:
                if (sqrMag > sqrSwitchVelocityMax) {
                    shouldBeContinuousBecauseSpeed = amountOfSwitches < maxAmountOfSwitches;
                    SwitchToContinuous();
                } else if (shouldBeContinuousBecauseSpeed) {
                    shouldBeContinuousBecauseSpeed = false;
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Duplicate sources are skipped, so forceContinuous stays equal to the dictionary's count.
    /// Each accepted source schedules its own undo 0.1 s later.
    /// </summary>
    void ForceSwitchToContinuous(CollisionDetectorController other) {
        if (!IsHank() && !forceContinuousSources.ContainsKey(other)) {
            forceContinuousSources.Add(other, Time.realtimeSinceStartup);
            forceContinuous++;
            SwitchToContinuous();
            DelayedUndoForceSwitchToContinuous(other, 0.1f);
        }
    }

    void UndoForceSwitchToContinuous(CollisionDetectorController other) {
        // After a source is removed, the mode is set again from velocity. It goes discrete only if
        // speed is under min and no source remains.
        if (forceContinuousSources.ContainsKey(other)) {
            forceContinuousSources.Remove(other);
            forceContinuous--;
            ForceSwitchWithVelocity();
        }
    }

    void DelayedUndoForceSwitchToContinuous(CollisionDetectorController other, float delay) {
        Garravel.Delayed.Call(delay, () => {
            // Unity's destroyed-object check makes the callback do nothing once this component has
            // been destroyed.
            if (this) {
                UndoForceSwitchToContinuous(other);
            }
        }, null);
    }

    void SwitchToContinuous() {
        // Needs a forced source or the speed flag, and no hank. amountOfSwitches rises even when
        // the body is already continuous.
        if (forceContinuous > 0 || shouldBeContinuousBecauseSpeed) {
            if (!IsHank()) {
                if (rigid.collisionDetectionMode != CollisionDetectionMode2D.Continuous) {
                    rigid.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
                }
                amountOfSwitches++;
            }
        }
    }

    void SwitchToDiscrete() {
        // Any remaining forced source keeps the body in continuous mode.
        if (forceContinuous <= 0) {
            if (rigid.collisionDetectionMode != CollisionDetectionMode2D.Discrete) {
                rigid.collisionDetectionMode = CollisionDetectionMode2D.Discrete;
            }
        }
    }

    CollisionDetectorController GetOtherDetector(Collider2D otherCollider) {
        // Accepts any tag containing "line" as a substring. The detector is looked up on the
        // collider first and then on its parent, and a disabled detector on either side yields
        // null.
        if (enabled && otherCollider.tag.Contains("line")) {
            var otherDetector = otherCollider.GetComponent<CollisionDetectorController>();
            if (otherDetector == null)
            {
                otherDetector = otherCollider.transform.parent.GetComponent<CollisionDetectorController>();
            }
            return otherDetector && otherDetector.enabled ? otherDetector : null;
        }
        return null;
    }

    void OnTriggerEnter2D(Collider2D otherCollider) {

        if (lineTriggersForContinuous) {
            var otherDetector = GetOtherDetector(otherCollider);
            if (otherDetector) {
                // Only the side flagged by speed pushes the other. When both or neither are
                // flagged, nothing is forced.
                if (shouldBeContinuousBecauseSpeed && !otherDetector.shouldBeContinuousBecauseSpeed) {
                    otherDetector.ForceSwitchToContinuous(this);
                } else if (otherDetector.shouldBeContinuousBecauseSpeed && !shouldBeContinuousBecauseSpeed) {
                    ForceSwitchToContinuous(otherDetector);
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D otherCollider) {
        if (lineTriggersForContinuous) {
            var otherDetector = GetOtherDetector(otherCollider);
            if (otherDetector) {
                // Undoes the push in both directions because either side may have been the pusher.
                // A detector that is not a recorded source is ignored.
                otherDetector.UndoForceSwitchToContinuous(this);
                UndoForceSwitchToContinuous(otherDetector);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision) {
        if (lineTriggersForContinuous && enabled && collision.gameObject.tag.Contains("line"))
        {
            var otherDetector = collision.gameObject.GetComponent<CollisionDetectorController>();
            // A real contact with a detector that is currently forcing this body ends that force
            // through a zero-delay call rather than an immediate undo.
            if (otherDetector && otherDetector.enabled  && forceContinuousSources.ContainsKey(otherDetector))
            {
                DelayedUndoForceSwitchToContinuous(otherDetector, 0);
            }
        }
    }
}
