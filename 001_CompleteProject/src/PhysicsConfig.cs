/*
 * Holds 2D physics tuning as a Unity asset created from the asset menu and pushes it onto live
 * objects. ApplyMainSettings writes global Physics2D values, ApplyDefaultSettings edits one
 * material, ApplyDotSettings and ApplyLineSettings edit a GameObject's rigidbody and collider
 * material, and the two effector methods scale effector strength. Each Apply method checks current
 * values first and returns true only when it wrote something, so it returns false once everything
 * already matches. Object settings flow through FillParameters into a Parameters struct, then
 * ApplyObjectSettings runs the rigidbody step followed by the material step.
 */
using Garravel;
using UnityEngine;

[CreateAssetMenu(fileName = "PhysicsConfig", menuName = "PhysicsConfig", order = 1)]
public class PhysicsConfig : ScriptableObject {

    /// <summary>
    /// Space adds a 20-pixel gap in the Inspector before each group; no Apply method reads the
    /// UnityEditorSpacer fields.
    /// </summary>
    [Space(20)]
    public UnityEditorSpacer physics2DSettings;

    /// <summary>
    /// Written to Physics2D.gravity by ApplyMainSettings; the default is -9.81 on the y axis.
    /// </summary>
    [CustomTooltip("Gravity")]
    public Vector2 gravity = new Vector2(0, -9.81f);
    /// <summary>
    /// Pushed to Physics2D.velocityThreshold by ApplyMainSettings, so it affects every 2D body in
    /// the scene, not only dots and lines.
    /// </summary>
    [CustomTooltip("Any collisions with a relative linear velocity below this threshold will be treated as inelastic.")]
    public float velocityThreshold = 1;

    [Space(20)]
    public UnityEditorSpacer dotsSettings;

    /// <summary>
    /// Used only by ApplyDefaultSettings, which writes defaultFriction and defaultBounciness into
    /// the PhysicsMaterial2D it is given. defaultBounciness starts at 0.
    /// </summary>
    [CustomTooltip("Coefficient of friction for objects.")]
    public float defaultFriction = 1;
    [CustomTooltip("The degree to which collisions rebound object from the surface. A value of 0 indicates no bounce while a value of 1 indicates a perfect bounce with no loss of energy.")]
    public float defaultBounciness;
    /// <summary>
    /// Written by ApplyDotSettings into the sharedMaterial of the dot's Collider2D. Nothing is
    /// written if the dot has no collider or that collider has no material.
    /// </summary>
    [CustomTooltip("Coefficient of friction for dots.")]
    public float dotFriction = 1;
    [CustomTooltip("The degree to which collisions rebound dot from the surface. A value of 0 indicates no bounce while a value of 1 indicates a perfect bounce with no loss of energy.")]
    public float dotBounciness = 1;
    /// <summary>
    /// ApplyDotSettings clamps this between the fixed bounds 0.4 and 100 rather than configurable
    /// ones. Without RigidBody2DCustomMass, 1 stays 1, 0.1 becomes 0.4 and 250 becomes 100.
    /// </summary>
    [CustomTooltip("Mass of the dot")]
    public float dotMass = 1;
    [CustomTooltip("Drag is the tendency of an object to slow down due to friction with the air or water that surrounds it. The linear drag applies to positional movement and is set up separately from the angular drag that affects rotational movement. A higher value of drag will cause an object's rotation to come to rest more quickly following a collision or force.")]
    public float dotLinearDrag = 0.01f;
    [CustomTooltip("Drag is the tendency of an object to slow down due to friction with the air or water that surrounds it. The angular drag applies to rotational movement and is set up separately from the linear drag that affects positional movement. A higher value of angular drag will cause an object's rotation to come to rest more quickly following a collision or torque.")]
    public float dotAngularDrag = 0.05f;
    /// <summary>
    /// Dots never turn on automatic switching, so ApplyRigidbodySettings always ends with this mode
    /// on the dot's rigidbody. It also disables CollisionDetectorController if that was enabled.
    /// </summary>
    [CustomTooltip("The method used by the physics engine to check if two objects have collided.")]
    public CollisionDetectionMode2D dotCollisionDetectionMode;

    [Space(20)]
    public UnityEditorSpacer linesSettings;

    [CustomTooltip("Collider type for lines.")]
    public IColliderMaker.ColliderType lineColliderType;
    [CustomTooltip("Coefficient of friction for lines.")]
    public float lineFriction = 1;
    [CustomTooltip("The degree to which collisions rebound line from the surface. A value of 0 indicates no bounce while a value of 1 indicates a perfect bounce with no loss of energy.")]
    public float lineBounciness;
    /// <summary>
    /// ApplyLineSettings clamps this into minimumLineMass to maximumLineMass when the line has no
    /// RigidBody2DCustomMass; with the defaults, 600 is cut to 500.
    /// </summary>
    [CustomTooltip("Mass of the one segment of line")]
    public float lineMass = 1;
    /// <summary>
    /// If minimumLineMass is set above maximumLineMass, the clamp in ApplyRigidbodySettings applies
    /// the maximum last, so the result is maximumLineMass.
    /// </summary>
    [CustomTooltip("Minimum mass oth the line")]
    public float minimumLineMass = 10;
    [CustomTooltip("Maximum mass oth the line")]
    public float maximumLineMass = 500;
    [CustomTooltip("Drag is the tendency of an object to slow down due to friction with the air or water that surrounds it. The linear drag applies to positional movement and is set up separately from the angular drag that affects rotational movement. A higher value of drag will cause an object's rotation to come to rest more quickly following a collision or force.")]
    public float lineLinearDrag = 0.01f;
    [CustomTooltip("Drag is the tendency of an object to slow down due to friction with the air or water that surrounds it. The angular drag applies to rotational movement and is set up separately from the linear drag that affects positional movement. A higher value of angular drag will cause an object's rotation to come to rest more quickly following a collision or torque.")]
    public float lineAngularDrag = 0.05f;
    /// <summary>
    /// When true, ApplyLineSettings enables CollisionDetectorController on the line's rigidbody and
    /// stops writing lineCollisionDetectionMode. When false, it disables the controller and writes
    /// that fixed mode instead.
    /// </summary>
    [CustomTooltip("Automatically manage collision detection mode using current rigidbody velocity. If velocity is greater than lineAutoVelocityMax then mode is Continuous, if velocity is less than lineAutoVelocityMin then mode is Discrete. lineAutoVelocityMin should be less than lineAutoVelocityMax. Both values should be positive. Also it can manage other parameters ( as bouncines or friction at runtime ).")]
    public bool lineCollisionAutoSwitchMode;
    /// <summary>
    /// Copied to the controller's switchVelocityMin and switchVelocityMax only while auto switch
    /// mode is on; the defaults 55 and 65 keep min below max.
    /// </summary>
    [CustomTooltip("Automatically manage collision detection mode using current rigidbody velocity. If velocity is greater than lineAutoVelocityMax then mode is Continuous, if velocity is less than lineAutoVelocityMin then mode is Discrete. lineAutoVelocityMin should be less than lineAutoVelocityMax. Both values should be positive. Also it can manage other parameters ( as bouncines or friction at runtime ).")]
    public float lineCollisionAutoVelocityMin = 55;
    [CustomTooltip("Automatically manage collision detection mode using current rigidbody velocity. If velocity is greater than lineAutoVelocityMax then mode is Continuous, if velocity is less than lineAutoVelocityMin then mode is Discrete. lineAutoVelocityMin should be less than lineAutoVelocityMax. Both values should be positive. Also it can manage other parameters ( as bouncines or friction at runtime ).")]
    public float lineCollisionAutoVelocityMax = 65;
    [CustomTooltip("Distance between objects to force switch collision to continuous for a while.")]
    public float continuousCollisionTriggerOffset = 2;
    /// <summary>
    /// Copied to CollisionDetectorController.lineTriggersForContinuous in auto switch mode; this
    /// field's tooltip text is empty.
    /// </summary>
    [CustomTooltip("")]
    public bool lineTriggersForContinuous;
    /// <summary>
    /// hankCoutoff and hankLineLengthCoutoff are copied onto CollisionDetectorController with the
    /// velocity bounds. This happens only for objects applied with auto switch mode on, which
    /// excludes dots.
    /// </summary>
    [CustomTooltip("If line collision mode is managed automatically and hankCoefficient is greater than this value and lineLength is greater than hankLineLengthCoutoff, then collision mode is always Discrete.")]
    public float hankCoutoff = 10;
    [CustomTooltip("Collider type for hanks.")]
    public IColliderMaker.ColliderType hankColliderType = IColliderMaker.ColliderType.RasterizedMesh;
    [CustomTooltip("If line collision mode is managed automatically and hankCoefficient is greater than hankCoutoff and lineLength is greater than this value, then collision mode is always Discrete.")]
    public float hankLineLengthCoutoff = 200;
    [CustomTooltip("The method used by the physics engine to check if two objects have collided.")]
    public CollisionDetectionMode2D lineCollisionDetectionMode;

    [Space(20)]
    public UnityEditorSpacer otherSettings;

    /// <summary>
    /// The multiplier applies to a base value saved on AreaEffectorCustom the first time an
    /// effector is processed, so calling the effector methods again does not compound it.
    /// </summary>
    [CustomTooltip("Force magnitude (which is applied to the object by area effector) will be multiplied with this ceofficient.")]
    public float areaEffectorForceMagnitudeMultiplier = 1;
    [CustomTooltip("Speed (which is applied to the object by surface effector) will be multiplied with this ceofficient.")]
    public float surfaceEffectorSpeedMultiplier = 1;

    [Space(90)]
    public UnityEditorSpacer performanceAndStabilitySettings;

    /// <summary>
    /// These stability values, like gravity and velocityThreshold, are written globally by
    /// ApplyMainSettings and affect the whole 2D physics simulation.
    /// </summary>
    [CustomTooltip("A rigid-body cannot sleep if its linear velocity is above this tolerance.")]
    public float linearSleepTolerance = 0.01f;
    [CustomTooltip("A rigid-body cannot sleep if its angular velocity is above this tolerance.")]
    public float angularSleepTolerance = 1;
    [CustomTooltip("The time in seconds that a rigid-body must be still before it will go to sleep.")]
    public float timeToSleep = 1;
    [CustomTooltip("The maximum linear position correction used when solving constraints. This helps to prevent overshoot.")]
    public float maxLinearCorrection = 0.01f;
    [CustomTooltip("The maximum angular position correction used when solving constraints. This helps to prevent overshoot.")]
    public float maxAngularCorrection = 0.01f;
    [CustomTooltip("The scale factor that controls how fast overlaps are resolved.")]
    public float baumgarteScale = 0.001f;
    [CustomTooltip("The minimum contact penetration radius allowed before any separation impulse force is applied. Extreme caution should be used when modifying this value as making this smaller means that polygons will have an insufficient buffer for continuous collision and making it larger may create artefacts for vertex collision.")]
    public float baumgarteTOIScale = 0.001f;
    [CustomTooltip("The scale factor that controls how fast TOI overlaps are resolved.")]
    public float minPenetrationForPenalty = 0.001f;

    /// <summary>
    /// Checks each of the ten global Physics2D values against this asset and assigns only those
    /// that differ, returning true if any assignment happened. The float settings are compared
    /// exactly, so even a tiny difference counts as a change and gets written.
    /// </summary>
    public bool ApplyMainSettings()
    {
        bool hasChanged = false;

        if (Physics2D.gravity != gravity)
        {
            Physics2D.gravity = gravity;
            hasChanged = true;
        }
        if (Physics2D.linearSleepTolerance != linearSleepTolerance)
        {
            Physics2D.linearSleepTolerance = linearSleepTolerance;
            hasChanged = true;
        }
        if (Physics2D.angularSleepTolerance != angularSleepTolerance)
        {
            Physics2D.angularSleepTolerance = angularSleepTolerance;
            hasChanged = true;
        }
        if (Physics2D.timeToSleep != timeToSleep)
        {
            Physics2D.timeToSleep = timeToSleep;
            hasChanged = true;
        }
        if (Physics2D.velocityThreshold != velocityThreshold)
        {
            Physics2D.velocityThreshold = velocityThreshold;
            hasChanged = true;
        }
        if (Physics2D.maxLinearCorrection != maxLinearCorrection)
        {
            Physics2D.maxLinearCorrection = maxLinearCorrection;
            hasChanged = true;
        }
        if (Physics2D.maxAngularCorrection != maxAngularCorrection)
        {
            Physics2D.maxAngularCorrection = maxAngularCorrection;
            hasChanged = true;
        }
        if (Physics2D.baumgarteScale != baumgarteScale)
        {
            Physics2D.baumgarteScale = baumgarteScale;
            hasChanged = true;
        }
        if (Physics2D.baumgarteTOIScale != baumgarteTOIScale)
        {
            Physics2D.baumgarteTOIScale = baumgarteTOIScale;
            hasChanged = true;
        }
        if (Physics2D.minPenetrationForPenalty != minPenetrationForPenalty)
        {
            Physics2D.minPenetrationForPenalty = minPenetrationForPenalty;
            hasChanged = true;
        }

        return hasChanged;
    }

    /// <summary>
    /// Returns false for a null or destroyed material, tested by Unity's bool conversion. Otherwise
    /// it builds a material-only Parameters and goes straight to ApplyMaterialSettings, touching no
    /// rigidbody.
    /// </summary>
    public bool ApplyDefaultSettings(PhysicsMaterial2D material)
    {
        if (material)
            return ApplyMaterialSettings(FillParameters(material, defaultFriction, defaultBounciness));

        return false;
    }

    /// <summary>
    /// Dots reuse the object path with autoSwitchMode left at its default false, so the
    /// autoVelocityMax of 1 passed here is never copied to CollisionDetectorController. Returns
    /// false for a null or destroyed GameObject.
    /// </summary>
    public bool ApplyDotSettings(GameObject gameObject)
    {
        if (gameObject)
            return ApplyObjectSettings(FillParameters(gameObject, minimumMass: 0.4f, maximumMass: 100, 
                mass: dotMass, linearDrag: dotLinearDrag, angularDrag: dotAngularDrag, collisionDetectionMode: dotCollisionDetectionMode, autoVelocityMax: 1, friction: dotFriction,
                bounciness: dotBounciness));

        return false;
    }

    /// <summary>
    /// Unlike dots, lines take their mass bounds and auto switch settings from this asset; all line
    /// values go through the same ApplyObjectSettings path.
    /// </summary>
    public bool ApplyLineSettings(GameObject gameObject)
    {
        if (gameObject)
            return ApplyObjectSettings(FillParameters(gameObject, minimumLineMass, maximumLineMass, mass: lineMass, linearDrag: lineLinearDrag, angularDrag: lineAngularDrag,
                collisionDetectionMode: lineCollisionDetectionMode, autoSwitchMode: lineCollisionAutoSwitchMode, autoVelocityMin: lineCollisionAutoVelocityMin, autoVelocityMax: lineCollisionAutoVelocityMax, friction: lineFriction,
                bounciness: lineBounciness));

        return false;
    }

    /// <summary>
    /// The first call adds AreaEffectorCustom and records the effector's current forceMagnitude
    /// there as the base. Every call then sets forceMagnitude to base times
    /// areaEffectorForceMagnitudeMultiplier. Example: forceMagnitude 8 with multiplier 2 gives base
    /// 8 and 16 on the effector; a second call computes 16 again and returns false.
    /// </summary>
    public bool ApplyAreaEffectorSettings(AreaEffector2D effector)
    {
        if(effector)
        {
            bool hasChanged = false;

            AreaEffectorCustom effectorCustom = effector.GetComponent<AreaEffectorCustom>();

            // If the component already exists, its stored forceMagnitude is kept, so later edits
            // made directly on the effector are overwritten from that base on the next call.
            if (!effectorCustom)
            {
                effectorCustom = effector.gameObject.AddComponent<AreaEffectorCustom>();
                effectorCustom.forceMagnitude = effector.forceMagnitude;
            }

            float forceMagnitude = effectorCustom.forceMagnitude * areaEffectorForceMagnitudeMultiplier;

            if (effector.forceMagnitude != forceMagnitude)
            {
                effector.forceMagnitude = forceMagnitude;
                hasChanged = true;
            }

            return hasChanged;
        }

        return false;
    }

    /// <summary>
    /// Same base-and-multiplier scheme for SurfaceEffector2D speed, stored in the speed field of an
    /// AreaEffectorCustom component. Speed 3 with multiplier 0.5 gives 1.5 each time.
    /// </summary>
    public bool ApplyAreaEffectorSettings(SurfaceEffector2D effector)
    {
        if (effector)
        {
            bool hasChanged = false;

            AreaEffectorCustom effectorCustom = effector.GetComponent<AreaEffectorCustom>();

            if (!effectorCustom)
            {
                effectorCustom = effector.gameObject.AddComponent<AreaEffectorCustom>();
                effectorCustom.speed = effector.speed;
            }

            float speed = effectorCustom.speed * surfaceEffectorSpeedMultiplier;

            if (effector.speed != speed)
            {
                effector.speed = speed;
                hasChanged = true;
            }

            return hasChanged;
        }

        return false;
    }

    /// <summary>
    /// Carries one apply pass's inputs; fields that the chosen FillParameters overload does not set
    /// keep their default of null, 0 or false.
    /// </summary>
    private struct Parameters
    {
        public Rigidbody2D rigidbody;
        public PhysicsMaterial2D material;
        public Collider2D collider; 
        public float friction;
        public float bounciness;
        public float mass;
        public float minimumMass;
        public float maximumMass;
        public float linearDrag;
        public float angularDrag;
        public CollisionDetectionMode2D collisionDetectionMode;
        public bool autoSwitchMode;
        public float autoVelocityMin;
        public float autoVelocityMax;
    }

    /// <summary>
    /// Material-only overload used by ApplyDefaultSettings; rigidbody and collider stay null.
    /// </summary>
    private Parameters FillParameters(PhysicsMaterial2D material, float friction, float bounciness)
    {
        return new Parameters() { material = material, friction = friction, bounciness = bounciness };
    }

    /// <summary>
    /// Looks up Rigidbody2D and Collider2D on the GameObject itself. Without a collider the
    /// material is null and the material step does nothing; without a rigidbody the rigidbody step
    /// does nothing.
    /// </summary>
    private Parameters FillParameters(GameObject gameObject, float minimumMass, float maximumMass, float mass, float linearDrag, float angularDrag,
        CollisionDetectionMode2D collisionDetectionMode, bool autoSwitchMode = false, float autoVelocityMin = 0, float autoVelocityMax = 0,
        float friction = 0, float bounciness = 0)
    {
        Parameters parameters = new Parameters();
        parameters.rigidbody = gameObject.GetComponent<Rigidbody2D>();
        parameters.collider = gameObject.GetComponent<Collider2D>();
        parameters.material = parameters.collider ? parameters.collider.sharedMaterial : null;
        parameters.friction = friction;
        parameters.bounciness = bounciness;
        parameters.mass = mass;
        parameters.minimumMass = minimumMass;
        parameters.maximumMass = maximumMass;
        parameters.linearDrag = linearDrag;
        parameters.angularDrag = angularDrag;
        parameters.collisionDetectionMode = collisionDetectionMode;
        parameters.autoSwitchMode = autoSwitchMode;
        parameters.autoVelocityMin = autoVelocityMin;
        parameters.autoVelocityMax = autoVelocityMax;
        return parameters;
    }

    /// <summary>
    /// Both steps are evaluated into locals before combining, so the || cannot short-circuit and
    /// skip the material step when the rigidbody already changed.
    /// </summary>
    private bool ApplyObjectSettings(Parameters param)
    {
        bool rigidbodyChanged = ApplyRigidbodySettings(param);
        bool materialChanged = ApplyMaterialSettings(param);
        return rigidbodyChanged || materialChanged;
    }

    /// <summary>
    /// Writes friction and bounciness into the material in place. For a collider's sharedMaterial,
    /// every collider referencing that same material sees the change.
    /// </summary>
    private bool ApplyMaterialSettings(Parameters param)
    {
        PhysicsMaterial2D material = param.material;
        if (material)
        {
            bool hasChanged = false;

            if (material.friction != param.friction)
            {
                material.friction = param.friction;
                hasChanged = true;
            }
            if (material.bounciness != param.bounciness)
            {
                material.bounciness = param.bounciness;
                hasChanged = true;
            }

            return hasChanged;
        }
        return false;
    }

    /// <summary>
    /// Updates mass, linear and angular drag, then collision detection handling, accumulating
    /// hasChanged across all of them. A null rigidbody returns false.
    /// </summary>
    private bool ApplyRigidbodySettings(Parameters param)
    {
        Rigidbody2D rigidbody = param.rigidbody;
        if (rigidbody)
        {
            bool hasChanged = false;

            RigidBody2DCustomMass customMass = rigidbody.GetComponent<RigidBody2DCustomMass>();

            // When RigidBody2DCustomMass is attached, mass goes through its SetMass with both
            // bounds. It is reapplied whenever the component reports massIsDirty or GetMass,
            // called with the minimum, differs from the requested mass.
            if (customMass)
            {
                if (customMass.massIsDirty || customMass.GetMass(param.minimumMass) != param.mass)
                {
                    customMass.SetMass(param.mass, param.minimumMass, param.maximumMass);
                    hasChanged = true;
                }
            }
            else
            {
                // Clamp order is Max then Min: line mass 1 with bounds 10 and 500 gives Max(1, 10)
                // = 10, then Min(10, 500) = 10.
                float mass = Mathf.Min(Mathf.Max(param.mass, param.minimumMass), param.maximumMass);

                if (rigidbody.mass != mass)
                {
                    rigidbody.mass = mass;
                    hasChanged = true;
                }
            }

            if (rigidbody.drag != param.linearDrag)
            {
                rigidbody.drag = param.linearDrag;
                hasChanged = true;
            }
            if (rigidbody.angularDrag != param.angularDrag)
            {
                rigidbody.angularDrag = param.angularDrag;
                hasChanged = true;
            }

            CollisionDetectorController collisionController = rigidbody.SafeComponent<CollisionDetectorController>();

            // Four cases depend on controller state and requested mode. Enabled but not wanted:
            // write the fixed mode and disable it. Wanted but disabled: enable it and copy every
            // threshold. Enabled and wanted: copy only the thresholds that differ. Otherwise:
            // write the fixed mode if it differs. The rigidbody's own mode is never set here while
            // auto switch is wanted.
            if (collisionController.enabled && !param.autoSwitchMode)
            {
                rigidbody.collisionDetectionMode = param.collisionDetectionMode;
                collisionController.enabled = false;
                hasChanged = true;
            }
            else if (!collisionController.enabled && param.autoSwitchMode)
            {
                collisionController.enabled = true;
                collisionController.switchVelocityMin = param.autoVelocityMin;
                collisionController.switchVelocityMax = param.autoVelocityMax;
                collisionController.hankCoutoff = hankCoutoff;
                collisionController.lineTriggersForContinuous = lineTriggersForContinuous;
                collisionController.hankLineLengthCoutoff = hankLineLengthCoutoff;
                hasChanged = true;
            }
            else if (collisionController && param.autoSwitchMode)
            {
                if (collisionController.switchVelocityMin != param.autoVelocityMin)
                {
                    collisionController.switchVelocityMin = param.autoVelocityMin;
                    hasChanged = true;
                }
                if (collisionController.switchVelocityMax != param.autoVelocityMax)
                {
                    collisionController.switchVelocityMax = param.autoVelocityMax;
                    hasChanged = true;
                }
                if (collisionController.hankCoutoff != hankCoutoff)
                {
                    collisionController.hankCoutoff = hankCoutoff;
                    hasChanged = true;
                }
                if (collisionController.lineTriggersForContinuous != lineTriggersForContinuous)
                {
                    collisionController.lineTriggersForContinuous = lineTriggersForContinuous;
                    hasChanged = true;
                }
                if (collisionController.hankLineLengthCoutoff != hankLineLengthCoutoff)
                {
                    collisionController.hankLineLengthCoutoff = hankLineLengthCoutoff;
                    hasChanged = true;
                }
            }
            else if (rigidbody.collisionDetectionMode != param.collisionDetectionMode)
            {
                rigidbody.collisionDetectionMode = param.collisionDetectionMode;
                hasChanged = true;
            }

            return hasChanged;
        }
        return false;
    }
}
