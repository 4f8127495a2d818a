using VELNELIA.VALDEZO.Internal;
using UnityEngine;

namespace VELNELIA.VALDEZO {
    // 陀螺仪控制类（用于陀螺仪模式下的相机旋转）
    public static class Gyro
    {
        // 空参属性用于屏幕旋转的值的返回（之前有x轴翻转180度，作用是平视世界）
        public static Quaternion rotation
        {
            get {
                Quaternion ret = GyroAndroid.GetQuaternionUpdate();
                // The raw sensor rotation is taken relative to the base orientation, so the base
                // maps to identity.
                ret = Quaternion.Inverse(m_InitialRotation) * ret;

                // The recenter takes effect from the next read, since this read already used the
                // old base.
                if (m_Recenter) {
                    // Recentering turns the base by the current heading, so the direction the
                    // device faces now becomes straight ahead; the tilt of the base stays level.
                    m_InitialRotation = m_InitialRotation * Quaternion.Euler(new Vector3(0, ret.eulerAngles.y, 0));
                    m_Recenter = false;
                }

                return ret;
            }
        }

        // 陀螺仪起其作用的初始旋转值
        private static Quaternion m_InitialRotation = Quaternion.identity;

        // 控制令陀螺仪重定向屏幕的bool值
        private static bool m_Recenter = false;


        // 陀螺仪模式下对陀螺仪的初始化
        internal static void Init()
        {
            m_InitialRotation = Quaternion.Euler(new Vector3(-90, 0, 0));
            GyroAndroid.Initialize();
        }

        // 重置回调，这个方法设置了bool值，提示rotation属性重定向
        public static void Reset()
        {
            m_Recenter = true;
        }
    }
}
