/*
 * Fires a numbered hint when the player's vehicle enters a spherical trigger around a level
 * element. The hint number and trigger radius travel through the element's parameter dictionary:
 * saving writes them and loading reads them back and turns the collider into a trigger.
 */
using UnityEngine;
using System.Collections.Generic;
using ParkingGame;
using ParkingGame.Levels;


namespace Hints
{
    [RequireComponent(typeof(SphereCollider))]
    public class HintsTrigger : LevelElement
    {
        public int hintNumber;
        private int vehicleLayer;
        private bool lockHint = false;

        void Start()
        {
            // NameToLayer returns -1 if no layer with this name is defined.
            vehicleLayer = LayerMask.NameToLayer("Vehicle");
        }

        protected override void ElementParametersLoaded()
        {
            base.ElementParametersLoaded();

            // Both entries are unboxed with a direct cast, so they must have been stored as an int
            // and a float, as ElementParametersSaving does; any other stored type throws.
            hintNumber = (int)elementParameters["hintNumber"];
            var sphCol = GetComponent<SphereCollider>();
            sphCol.radius = (float)elementParameters["triggerRadius"];
            sphCol.isTrigger = true;
            // Loading or resetting the element clears the lock, so the hint can fire again on a
            // fresh attempt.
            lockHint = false;
        }

        protected override void ElementParametersSaving()
        {
            base.ElementParametersSaving();

            if (elementParameters == null)
                elementParameters = new Dictionary<System.Object, System.Object>();

            elementParameters["hintNumber"] = hintNumber;
            var sphCol = GetComponent<SphereCollider>();
            elementParameters["triggerRadius"] = sphCol.radius;
        }

        public override void ResetObjectState()
        {
            base.ResetObjectState();

            lockHint = false;
        }
    }
}
