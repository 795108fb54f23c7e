/*
 * Scene component for one traffic lane point: its links to neighbouring points, its group, lane
 * side and width, and point type.
 */
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
	public class TrafficPoint : MonoBehaviour
	{
		public Connection nextConnection = null;
		public Connection prevConnection = null;
		public TrafficLineGroup group;
		[Range(0, 10)]
		public int groupType = 0;
		public float lineDistance;
		public TrafficLine line = TrafficLine.Right;
		public float lineWidth = 4f;
		public PointType pointType = PointType.Traffic;
	}
}
