/*
 * Drives a NavMesh agent back and forth along x between two limit transforms while its z follows a
 * sine wave around a centerline. OnStart derives the step size and angle increment from the wave
 * settings and sends the agent one step toward its first direction. Each time the agent arrives,
 * OnUpdate picks the next point a fixed x step ahead with the sine advanced by one increment. At a
 * limit it splits the step into a clamped point and a mirrored point, then reverses direction. The
 * task keeps running until it is stopped from outside.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

namespace BehaviorDesigner.Runtime.Tasks.Movement
{
    [TaskDescription("Patrol horizontally following a sine wave using the Unity NavMesh.")]
    [TaskCategory("Movement")]
    [TaskIcon("Assets/Behavior Designer Movement/Editor/Icons/{SkinColor}PatrolIcon.png")]
    public class HorizontalWavingPatrol : BehaviorDesigner.Runtime.Tasks.Movement.NavMeshMovement
    {
        /// <summary>
        /// Only the x of each limit is used as a turn point; the right limit's z also sets the
        /// wave's centerline.
        /// </summary>
        public SharedTransform leftLimitT;
        public SharedTransform rightLimitT;
        public SharedFloat waveLenght;
        public SharedFloat waveAmplitude;
        /// <summary>
        /// Number of destinations per wave length; it must be nonzero, since it divides the wave
        /// length.
        /// </summary>
        public SharedInt waveDefinition;
        private float currentTheta;
        private float thetaPerPoint;
        private float xPerPoint;
        private bool isGoingRight;
        /// <summary>
        /// Overshoot of the last step past a limit, kept so the step after the turn lands on the
        /// mirrored point.
        /// </summary>
        private float xReturningDelta;
        private float zReturningDelta;
        private bool useReturningDelta;
        private float xLeftLimit, xRightLimit;
        private float zCenter;
        private float xTarget;
        private float zTarget;
        private float xStartingPoint;

        public override void OnStart()
        {
            base.OnStart();
            this.xLeftLimit = leftLimitT.Value.position.x;
            this.xRightLimit = rightLimitT.Value.position.x;
            this.zCenter = rightLimitT.Value.position.z;
            // With a wave length of 10 and a definition of 20, each step is 0.5 along x and
            // thetaPerPoint becomes 2π/20, so one full sine period spans exactly one wave length.
            this.xPerPoint = this.waveLenght.Value / this.waveDefinition.Value;
            this.thetaPerPoint = 2.0f * (float)Math.PI * this.xPerPoint / this.waveLenght.Value;
            // Sine of π is zero, so the wave starts on the centerline and its next points move
            // toward negative z offsets.
            this.currentTheta = (float)Math.PI;
            // The first direction depends on the agent's side of world x = 0, not on the limits.
            isGoingRight = transform.position.x < 0;
            this.xTarget = isGoingRight ? transform.position.x + this.xPerPoint : transform.position.x - this.xPerPoint;
            this.zTarget = this.zCenter;
            SetDestination(new Vector3(this.xTarget, transform.position.y, this.zTarget));
            this.xStartingPoint = transform.position.x;
        }

        public override TaskStatus OnUpdate()
        {
            // A new destination is set only after arrival, so each point is reached before the
            // next one is chosen.
            if (HasArrived())
            {
                if (isGoingRight)
                {
                    if (!useReturningDelta)
                    {
                        xTarget = xTarget + xPerPoint;
                        if (xTarget > xRightLimit)
                        {
                            // With the right limit at 10, a step of 1 and a target at 9.6, the
                            // target becomes 10.6, giving an overshoot of 0.6 and a fraction of
                            // 0.6.
                            this.xReturningDelta = this.xTarget - this.xRightLimit;
                            var xReturningNormalized = this.xReturningDelta / this.xPerPoint;
                            this.xTarget = this.xRightLimit;

                            this.currentTheta = this.currentTheta + this.thetaPerPoint;
                            this.zTarget = this.zCenter + Mathf.Sin(this.currentTheta) * this.waveAmplitude.Value;
                            // The z offset is cut by the same fraction, so the clamped point keeps
                            // 40% of the sine offset in that example.
                            this.zReturningDelta = (this.zTarget - this.zCenter) * xReturningNormalized;
                            this.zTarget = this.zTarget - this.zReturningDelta;

                            SetDestination(new Vector3(this.xTarget, transform.position.y, this.zTarget));
                            useReturningDelta = true;
                        }
                        else
                        {
                            this.currentTheta = this.currentTheta + this.thetaPerPoint;
                            this.zTarget = this.zCenter + Mathf.Sin(this.currentTheta) * this.waveAmplitude.Value;
                            SetDestination(new Vector3(this.xTarget, transform.position.y, this.zTarget));
                        }
                    }
                    else
                    {
                        // Steps back by the overshoot (10 to 9.4) and restores the full sine
                        // offset, reaching the point the unclamped step would have mirrored.
                        xTarget = xTarget - xReturningDelta;
                        zTarget = zTarget + zReturningDelta;

                        SetDestination(new Vector3(this.xTarget, transform.position.y, this.zTarget));
                        // go left now
                        useReturningDelta = false;
                        isGoingRight = false;
                    }
                }
                else
                {
                    if (!useReturningDelta)
                    {
                        xTarget = xTarget - xPerPoint;
                        if (xTarget < xLeftLimit)
                        {
                            // Here the overshoot is negative, so Abs keeps the fraction positive
                            // while the sign is kept for the return step.
                            this.xReturningDelta = this.xTarget - this.xLeftLimit;
                            var xReturningNormalized = Mathf.Abs(this.xReturningDelta / this.xPerPoint);
                            this.xTarget = this.xLeftLimit;

                            this.currentTheta = this.currentTheta + this.thetaPerPoint;
                            this.zTarget = this.zCenter + Mathf.Sin(this.currentTheta) * this.waveAmplitude.Value;
                            this.zReturningDelta = (this.zTarget - this.zCenter) * xReturningNormalized;
                            this.zTarget = this.zTarget - this.zReturningDelta;

                            SetDestination(new Vector3(this.xTarget, transform.position.y, this.zTarget));
                            useReturningDelta = true;
                        }
                        else
                        {
                            this.currentTheta = this.currentTheta + this.thetaPerPoint;
                            this.zTarget = this.zCenter + Mathf.Sin(this.currentTheta) * this.waveAmplitude.Value;
                            SetDestination(new Vector3(this.xTarget, transform.position.y, this.zTarget));
                        }
                    }
                    else
                    {
                        // Subtracting the negative overshoot moves the target back to the right of
                        // the left limit.
                        xTarget = xTarget - xReturningDelta;
                        zTarget = zTarget + zReturningDelta;

                        SetDestination(new Vector3(this.xTarget, transform.position.y, this.zTarget));
                        // go right now
                        useReturningDelta = false;
                        isGoingRight = true;
                    }
                }
            }
            return TaskStatus.Running;
        }

        public override void OnReset()
        {
            // Clears the limits and the wave shape so the task must be configured again before
            // OnStart reads them.
            base.OnReset();
            leftLimitT = null;
            rightLimitT = null;
            waveLenght = 0.0f;
            waveAmplitude = 0.0f;
        }

        public override void OnDrawGizmos()
        {
        }
    }
}
