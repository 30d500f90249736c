/*
 * Moves a trail point each update: after the base update, its position drifts by RandomVec per
 * second of elapsed time.
 */
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{

    public class SmokeTrailPoint : PCTrailPoint
    {

        public Vector3 RandomVec = Vector3.zero;

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            Position += RandomVec * deltaTime;

        }

    }
}
