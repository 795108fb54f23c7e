/*
 * Deducts Sign comfort points when the end line is entered while the player is in the sign's zone,
 * then runs the base Sign handling.
 */
using UnityEngine;
using ParkingGame.Gameplay;
using ParkingGame.Scoring;

namespace ParkingGame.Traffic_v2
{
    public class NoEntrySign : Sign
    {
        public override void OnEndLineEnter()
        {
            if (state == SignState.PlayerInZone)
            {
                ComfortPoints.Instance.DecreasePoints(ComfortPoints.ComfortPointsType.Sign);
            }

            base.OnEndLineEnter();
        }
    }
}
