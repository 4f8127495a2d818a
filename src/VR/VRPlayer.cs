/*
 * Moves the VR rig in three ways: walking in the head's horizontal direction while isMoving is
 * set, jumping between the active room's stored viewpoints, and flying smoothly to a target pose.
 * VRManager sets isMoving, loads viewpoints through UpdatePositionsCurrentRoom and starts the
 * CoroutineBeginFly overloads. Update reads VRManager.curMenuLevel, so the wall and head-angle
 * checks run only on the room walk level. A flight writes the position, the Euler angles and
 * vrControl.distance every frame for about one second of game time.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Unity adds a CharacterController to the object when this component is added, but the
    /// movement itself goes through vrControl.character.
    /// </summary>
    [RequireComponent(typeof(CharacterController))]
    public class VRPlayer : MonoBehaviour
    {
        // VRManager
        public VRManager vrManager;

        // VRControls
        public VRControls vrControl;
        
        // VRHead
        public VRHead vrHeadModel;

        // VRHeadUI
        public VRHeadUI vrHeadUI;

        // VR3DUIMain
        public VR3DUIMain vr3DUIMain;

        // VR3DUIMainMenuTrigger
        public VR3DUIMainMenuTrigger vr3DUIMainMenuTrigger;

        /// <summary>
        /// Viewpoints of the active room. UpdatePositionsCurrentRoom replaces them and the Toggle
        /// methods step through them.
        /// </summary>
        [HideInInspector]
        public UControlsSet[] ctrlSets;

        /// <summary>
        /// Index into ctrlSets of the last viewpoint jumped to. It is not reset when ctrlSets is
        /// replaced.
        /// </summary>
        [HideInInspector]
        public int curSetIndex;

        // 角色移动速度
        public float speedMoving = 1.0f;

        // 角色移动方向
        [HideInInspector]
        public Vector3 moveDir = Vector3.forward;

        // 是否正在移动
        bool mIsMoving = false;

        // 是否以 XZ平面上仰或俯视
        bool isHeadUpDown = false;

        // 角色是否不可以前进
        bool isAgainstWall = false;

        // 角色 原始Transform
        Transform mTrans;

        // 角色站立时的高度
        public float standingHeight;

        /// <summary>
        /// Setting false also puts moveDir back to forward. Setting true leaves moveDir as it is
        /// until Update recomputes it.
        /// </summary>
        public bool isMoving
        {
            get
            {
                return mIsMoving;
            }
            set
            {
                mIsMoving = value;
                if (!value)
                {
                    moveDir = Vector3.forward;
                }
            }
        }

        void Awake()
        {
            mTrans = transform;
            curSetIndex = 0;
        }

        /// <summary>
        /// Each deactivation returns the rig to its parent's local origin. A later activation
        /// starts there until a Switch method or a flight places it.
        /// </summary>
        void OnDisable()
        {
            mTrans.localPosition = Vector3.zero;
            mTrans.localRotation = Quaternion.identity;
        }

        void Update()
        {
            // The step ignores head pitch and roll: only the head's local yaw is turned into world
            // space by the rig, so looking down does not drive the rig into the floor. There is no
            // Time.deltaTime factor, so the distance is per frame: speedMoving 1 gives 0.01 units
            // each frame, or 0.6 per second at 60 frames per second.
            if (isMoving && !isHeadUpDown && !isAgainstWall)
            {
                Vector3 v3 = vrHeadModel.transform.localEulerAngles;
                v3.x = 0;
                v3.z = 0;
                Quaternion q = Quaternion.Euler(v3);

                moveDir = mTrans.TransformDirection(q * Vector3.forward);
                vrControl.character.Move(moveDir * speedMoving * 0.01f);
            }

            // These checks run after the step, so flags set in this frame block movement from the
            // next frame on. Outside the walk level, or while stopped, both flags keep their last
            // values.
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk && isMoving)
            {
                // 判断 前方X 表示角色向前(向上)看的方向
                CheckHeadRotationForUI();

                // 判断角色是否不可以前进
                Vector3 vForward = vrHeadModel.transform.TransformDirection(Vector3.forward);
                // The ray is cast 0.5 units along the head's full forward direction, pitch
                // included, against the wall layer mask from vrSetting.
                if (Physics.Raycast(vrHeadModel.transform.position, vForward, 0.5f, vrManager.vrSetting.layerMaskForWallCollider))
                {
                    isAgainstWall = true;
                }
                else
                {
                    isAgainstWall = false;
                }
            }
        }

        // 判断 前方X 表示角色向前(向上)看的方向，以确认 角色是否在消除移动中的UI闪烁
        void CheckHeadRotationForUI()
        {
            if (vrManager.curMenuLevel == MenuLeve.RoomWalk)
            {
                // 此处的值是由最大值向最小值集中
                float angle = vrHeadModel.transform.eulerAngles.x;
                // eulerAngles.x lies between 0 and 360, and looking up gives values just under
                // 360. So 320 is 40 degrees up and sets the flag, 350 is 10 degrees up and clears
                // it, and 45 is 45 degrees down and sets it. Walking is therefore blocked beyond
                // 25 degrees up or 40 degrees down.
                if (angle > 270 && angle < 335)
                {
                    isHeadUpDown = true;
                }
                else
                {
                    if (angle > 40 && angle < 90)
                    {
                        isHeadUpDown = true;
                    }
                    else
                    {
                        isHeadUpDown = false;
                    }
                }
            }
        }

        /// <summary>
        /// 更新当前室内楼栋的视点列表
        /// </summary>
        public void UpdatePositionsCurrentRoom()
        {
            // This requires Manager.activeRoom. curSetIndex is kept, so the next TogglePosition
            // continues from the old index, or wraps to 0 if the old index is past the new end.
            ctrlSets = null;
            Room activeRoom = Manager.activeRoom;
            ctrlSets = activeRoom.triggers;
        }

        /// <summary>
        /// Switchs the position.
        /// </summary>
        public void TogglePosition()
        {
            // An empty list returns before movement is stopped.
            if (ctrlSets.Length <= 0)
            {
                return;
            }

            this.isMoving = false;

            // The index steps forward and wraps: with 3 viewpoints, index 2 becomes 3 and then 0.
            curSetIndex += 1;

            if (curSetIndex >= ctrlSets.Length)
            {
                curSetIndex = 0;
            }

            Vector3 v3_Pos = ctrlSets[curSetIndex].data.tgtPos;
            // Unlike VRManager's flights, the pose is set at once and includes the stored pitch
            // angleVA.
            Vector3 v3_Angle = new Vector3(ctrlSets[curSetIndex].data.angleVA,
                                           ctrlSets[curSetIndex].data.angleHA, 0);
            mTrans.position = v3_Pos;
            mTrans.eulerAngles = v3_Angle;

            // 显示映射标签文字
            vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.Show(ctrlSets[curSetIndex].name);
        }

        public void TogglePositionByName(string name)
        {
            if (ctrlSets.Length <= 0)
            {
                return;
            }

            this.isMoving = false;

            for (int i = 0; i < ctrlSets.Length; i++)
            {
                // The first viewpoint whose name contains the given text is chosen, using the
                // ordinal comparison of string.Contains. An empty name matches the first entry.
                // With no match the pose is unchanged but movement is still stopped.
                if (ctrlSets[i].name.Contains(name))
                {
                    curSetIndex = i;

                    Vector3 v3_Pos = ctrlSets[i].data.tgtPos;
                    Vector3 v3_Angle = new Vector3(ctrlSets[i].data.angleVA,
                                                   ctrlSets[i].data.angleHA, 0);
                    mTrans.position = v3_Pos;
                    mTrans.eulerAngles = v3_Angle;

                    // 显示映射标签文字
                    vrHeadUI.vr3DUIRoot.vr3DUIRoomSpaceBar.Show(ctrlSets[i].name);
                    break;
                }
            }
        }

        /// <summary>
        /// 协程 视角飞行
        /// </summary>
        /// <param name="fromPos">From position.</param>
        /// <param name="fromEulerAngle">From euler angle.</param>
        /// <param name="fromDis">From dis.</param>
        /// <param name="toPos">To position.</param>
        /// <param name="toEulerAngle">To euler angle.</param>
        /// <param name="toDis">目标移动距离</param>
        public System.Collections.IEnumerator CoroutineBeginFly(Vector3 fromPos, Vector3 fromEulerAngle, float fromDis,
                                         Vector3 toPos, Vector3 toEulerAngle, float toDis)
        {
            float factor = 0;
            Vector3 v3_Pos;
            Vector3 v3_Angle;
            float f_Dis;
            // Each target component is rewritten as the start plus the signed shortest difference
            // from Mathf.DeltaAngle, which lies between -180 and 180.
            toEulerAngle = fromEulerAngle + new Vector3(Mathf.DeltaAngle(fromEulerAngle.x, toEulerAngle.x), Mathf.DeltaAngle(fromEulerAngle.y, toEulerAngle.y), Mathf.DeltaAngle(fromEulerAngle.z, toEulerAngle.z));

            while (factor != 1)
            {
                // factor grows by elapsed game time over one second and is clamped, so it reaches
                // exactly 1 and the loop ends. With a deltaTime of 0.25 the steps are 0.25, 0.5,
                // 0.75 and 1. While deltaTime is 0 the pose stays at its start.
                factor += Time.deltaTime / 1.0f;
                factor = Mathf.Clamp01(factor);
                v3_Pos = Vector3.Lerp(fromPos, toPos, factor);
                // Each target angle was taken within 180 degrees of its start, so from 350 to 10
                // degrees it turns the short way through 0.
                v3_Angle = Vector3.Lerp(fromEulerAngle, toEulerAngle, factor);
                f_Dis = Mathf.Lerp(fromDis, toDis, factor);

                mTrans.position = v3_Pos;
                mTrans.eulerAngles = v3_Angle;
                // The final pose is written at factor 1. The extra wait after the loop keeps the
                // flight running one more frame before a caller that yields on it resumes.
                vrControl.distance = f_Dis;

                // 等待渲染一帧
				yield return new WaitForEndOfFrame();
            }

            // 飞行结束
			yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// 协程 视角飞行 自动识别起始状态
        /// </summary>
        /// <param name="toPos">To position.</param>
        /// <param name="toEulerAngle">To euler angle.</param>
        /// <param name="toDis">To dis.</param>
        public System.Collections.IEnumerator CoroutineBeginFly(Vector3 toPos, Vector3 toEulerAngle, float toDis)
        {
            // These start values are read when the iterator body first runs, which can be later
            // than the call that created the coroutine.
            Vector3 fromPos = mTrans.position;
            Vector3 fromEulerAngle = mTrans.eulerAngles;
            float fromDis = vrControl.distance;
            float factor = 0;
            toEulerAngle = fromEulerAngle + new Vector3(Mathf.DeltaAngle(fromEulerAngle.x, toEulerAngle.x), Mathf.DeltaAngle(fromEulerAngle.y, toEulerAngle.y), Mathf.DeltaAngle(fromEulerAngle.z, toEulerAngle.z));

            Vector3 v3_Pos;
            Vector3 v3_Angle;
            float f_Dis;

            while (factor != 1)
            {
                factor += Time.deltaTime / 1.0f;
                factor = Mathf.Clamp01(factor);
                v3_Pos = Vector3.Lerp(fromPos, toPos, factor);
                v3_Angle = Vector3.Lerp(fromEulerAngle, toEulerAngle, factor);
                f_Dis = Mathf.Lerp(fromDis, toDis, factor);

                mTrans.position = v3_Pos;
                mTrans.eulerAngles = v3_Angle;
                vrControl.distance = f_Dis;

                // 等待渲染一帧
				yield return new WaitForEndOfFrame();
            }

            // 飞行结束
			yield return new WaitForEndOfFrame();
        }

        /// <summary>
        /// This sets the same three values as a flight's last step, all at once, and leaves
        /// isMoving unchanged.
        /// </summary>
        public void SetPositionWithoutFly(Vector3 toPos, Vector3 toEulerAngle, float toDis)
        {
            mTrans.position = toPos;
            mTrans.eulerAngles = toEulerAngle;
            vrControl.distance = toDis;
        }
    }
}
