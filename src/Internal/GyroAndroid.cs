/*
 * Reads the device attitude from the engine's gyroscope. The sensor reports it right-handed; it
 * is handed back in the engine's left-handed frame (z and w negated), which Gyro then takes
 * relative to its -90° X base.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.Internal {
	internal static class GyroAndroid {
		public static void Initialize() {
			Input.gyro.enabled = true;
		}

		public static Quaternion GetQuaternionUpdate() {
			Quaternion q = Input.gyro.attitude;
			return new Quaternion(q.x, q.y, -q.z, -q.w);
		}
	}
}
