using UnityEngine;

namespace VELNELIA.VALDEZO.Internal
{
    [System.Serializable]
    class CtrlDis
    {
        #region Properties

        [HideInInspector]
        public float smoothTime = 0.2f;
        [HideInInspector]
        public float speed = 1f;

        private float curDis;
        private float disV;
        private float m_LastDis;
        #endregion

        public void Init(UControlsData data)
        {
            curDis = data.distance;
            disV = 0;
        }

        public void Control(UControlsData data)
        {
            if (data.mode == UControlMode.Walk)
            {
                data.distance = 0;
                return;
            }
#if !UNITY_WEBGL
            // 多点触摸, pc上面的操作等同于影射手机多点触摸
            if (Input.touchCount == 2)
            {
                Touch touch0 = Input.GetTouch(0);
                Touch touch1 = Input.GetTouch(1);
                float d = Vector2.Distance(touch0.position, touch1.position);
                if (touch1.phase == TouchPhase.Began)
                    m_LastDis = d;

                data.distance -= (d - m_LastDis) * 0.3f * speed;
                m_LastDis = d;
            }
            else 
            if (Input.GetKey(KeyCode.UpArrow))
                data.distance += speed * 0.8f;
            else if (Input.GetKey(KeyCode.DownArrow))
                data.distance -= speed * 0.8f;
            else
                data.distance -= Input.GetAxis("Mouse ScrollWheel") * 50 * speed;
#endif
            data.distance = Mathf.Clamp(data.distance, data.limitDis.x, data.limitDis.y);
        }

        public void Updates(Transform transform, UControlsData data)
        {
            curDis = Mathf.SmoothDamp(curDis, data.distance, ref disV, smoothTime);
            transform.localPosition = transform.localRotation * new Vector3(0, 0, -curDis);
        }
    }

    [System.Serializable]
    class CtrlVA
    {
        #region Properties

        [HideInInspector]
        public float smoothTime = 0.2f;
        [HideInInspector]
        public float speed = 1f;

        private float curAngle;
        private float angleV;
        private float lastMPY;
        #endregion

        public void Init(Transform transform, UControlsData data)
        {
            curAngle = transform.localEulerAngles.x;
            data.angleVA = curAngle;
            angleV = 0;

            lastMPY = Input.mousePosition.y;
        }

        public void Control(UControlsData data)
        {
            if (data.mode == UControlMode.Walk)
            {
#if !UNITY_WEBGL
                if (Input.touchCount != 2 && Input.touchCount != 0)
#endif
                {
                    data.angleVA = 0;
                    lastMPY = Input.mousePosition.y;
                    return;
                }
#if !UNITY_WEBGL
                // 多点触摸, pc上面的操作等同于影射手机多点触摸
                if (Input.touchCount == 2)
                    data.angleVA -= Input.GetTouch(1).deltaPosition.y * (180.0f / Screen.height) * speed * 4f;
                else if (Input.GetKey("down"))
                    data.angleVA -= speed;
                else if (Input.GetKey("up"))
                    data.angleVA += speed;
                else if (Input.GetMouseButton(0))
                {
                    float cmpy = Input.mousePosition.y;

                    if (Input.GetMouseButtonDown(0))
                        lastMPY = cmpy;

                    data.angleVA -= (cmpy - lastMPY) * speed * (180f / Screen.height);
                    lastMPY = cmpy;
                }
                else
                    data.angleVA = 0;
#endif
                data.angleVA = Mathf.Clamp(data.angleVA, -45, 45);
            }
            else
            {
#if !UNITY_WEBGL
                if (Input.touchCount > 1)
                    return;
                else
                {
                    // 模仿多点触摸
                    if (Input.touchCount > 0)
                        data.angleVA -= Input.GetTouch(0).deltaPosition.y * speed * (180.0f / Screen.height) * 4f;
                    else
#endif
                    if (Input.GetKey(KeyCode.S))
                        data.angleVA -= speed;
                    else if (Input.GetKey(KeyCode.W))
                        data.angleVA += speed;
#if !UNITY_WEBGL
                    else if (Input.GetMouseButton(0))
                    {
                        float cmpy = Input.mousePosition.y;

                        if (Input.GetMouseButtonDown(0))
                            lastMPY = cmpy;

                        data.angleVA -= (cmpy - lastMPY) * speed * (180f / Screen.height);
                        lastMPY = cmpy;
                    }
                }
#endif
                data.angleVA = Mathf.Clamp(data.angleVA, data.limitVA.x, data.limitVA.y);
            }
        }

        public void Updates(Transform transform, UControlsData data)
        {
            curAngle = Mathf.SmoothDamp(curAngle, data.angleVA, ref angleV, smoothTime);
            Vector3 euler = transform.localEulerAngles;
            transform.localEulerAngles = new Vector3(curAngle, euler.y, euler.z);
        }
    }

    [System.Serializable]
    class CtrlTgt
    {
        #region Properties

        [HideInInspector]
        public float smoothTime = 0.2f;
        [HideInInspector]
        public float speed = 1f;
        [HideInInspector]
        public Vector3 firstPos = Vector3.zero;

        private Vector3 tgtPosV = Vector3.zero;
        private Vector3 lastMP = Vector3.zero;
        #endregion

        public void Init(Transform transform, UControlsData data)
        {
            data.tgtPos = transform.position;
            tgtPosV = Vector3.zero;
            lastMP = Input.mousePosition;
            firstPos = data.tgtPos;
        }

        public void Control(Transform transform, UControlsData data)
        {
            if (!data.tgtCanCtrl)
                return;
#if !UNITY_WEBGL
            // 多点触摸, pc上面的操作等同于影射手机多点触摸
            if (Input.touchCount >= 3)
            {
                Vector3 deltaPos = (Vector3)Input.GetTouch(2).deltaPosition * speed;
                data.tgtPos -= transform.rotation * new Vector3(deltaPos.x, 0f, deltaPos.y);
            }
            else if (Input.GetMouseButton(2))
            {
                Vector3 curMp = Input.mousePosition;
                if (Input.GetMouseButtonDown(2))
                    lastMP = curMp;

                Vector3 deltaPos = (curMp - lastMP) * speed * 0.1f;
                data.tgtPos -= transform.rotation * new Vector3(deltaPos.x, 0, deltaPos.y);
                lastMP = curMp;
            }
             else
#endif
            if (Input.GetKey(KeyCode.W))
                data.tgtPos += transform.rotation * Vector3.forward * 0.3f;
            else if (Input.GetKey(KeyCode.S))
                data.tgtPos -= transform.rotation * Vector3.forward * 0.3f;
            else if (Input.GetKey(KeyCode.A))
                data.tgtPos -= transform.rotation * Vector3.right * 0.3f;
            else if (Input.GetKey(KeyCode.D))
                data.tgtPos += transform.rotation * Vector3.right * 0.3f;

            Vector3 offset = data.tgtPos - firstPos;
            offset = Vector3.ClampMagnitude(offset, data.tgtCtrlRadius);
            data.tgtPos = offset + firstPos;
        }

        public void Updates(Transform transform, UControlsData data)
        {
            transform.position = Vector3.SmoothDamp(transform.position, data.tgtPos, ref tgtPosV, smoothTime);
        }
    }

    [System.Serializable]
    class CtrlHA
    {
        #region Properties

        [HideInInspector]
        public float smoothTime = 0.2f;
        [HideInInspector]
        public float speed = 1f;

        private float curAngle;
        private float angleV;
        private float lastMPX;
        #endregion

        public void Init(Transform transform, UControlsData data)
        {
            curAngle = transform.localEulerAngles.y;
            data.angleHA = curAngle;
            angleV = 0;

            lastMPX = Input.mousePosition.x;
        }

        public void Control(UControlsData data)
        {
#if !UNITY_WEBGL
            if (Input.touchCount > 1)
                return;
            else
            {
                // 多点触摸, pc上面的操作等同于影射手机多点触摸
                if (Input.touchCount > 0)
                    data.angleHA += Input.GetTouch(0).deltaPosition.x * (360.0f / Screen.width) * speed * 4f;
                else
#endif
                if (Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow))
                    data.angleHA += speed;
                else if (Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow))
                    data.angleHA -= speed;
#if !UNITY_WEBGL
                else if (Input.GetMouseButton(0))
                {
                    float cmpx = Input.mousePosition.x;

                    if (Input.GetMouseButtonDown(0))
                        lastMPX = cmpx;

                    data.angleHA += (cmpx - lastMPX) * (360f / Screen.width) * speed;
                    lastMPX = cmpx;
                }
            }
#endif
            if (data.limitHA != new Vector2(0f, 360f))
                data.angleHA = Mathf.Clamp(data.angleHA, data.limitHA.x, data.limitHA.y);
        }

        public void Updates(Transform transform, UControlsData data)
        {
            curAngle = Mathf.SmoothDamp(curAngle, data.angleHA, ref angleV, smoothTime);
            Vector3 euler = transform.localEulerAngles;
            transform.localEulerAngles = new Vector3(euler.x, curAngle, euler.z);
        }
    }

    [System.Serializable]
    class CtrlFPS
    {
        #region Properties

        [HideInInspector]
        public CharacterController controller;
        [HideInInspector]
        public float speed = 1f;

        private Vector3 dir = Vector3.zero;
        private Vector3 curDir = Vector3.zero;
        private Vector3 dirV = Vector3.zero;
        #endregion

        public float height
        {
            get { return controller.height; }
            set
            {
                controller.height = value;
                controller.center = -1f * Vector3.up * value * 0.5f;
            }
        }

        public void Init()
        {
            dir = Vector3.zero;
            curDir = Vector3.zero;
            dirV = Vector3.zero;
        }


        public void Control()
        {
#if !UNITY_WEBGL
            if (Input.touchCount > 1)
            { 
                dir.z = 0f; 
                return; 
            }
            else
            {
                // 单点触摸, pc上面的操作等同于影射手机单点触摸
                if(Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).position.y > 0.2f * Screen.height)
                        dir.z = 1f;
                    else
                        dir.z = -1f;
                } 
                else
#endif
                if (Input.GetKey(KeyCode.W))
                    dir.z = 1f;
                else if (Input.GetKey(KeyCode.S))
                    dir.z = -1f;
#if !UNITY_WEBGL
                else if (Input.GetMouseButton(0))
                {
                    if (Input.mousePosition.y > 0.12f * Screen.height)
                        dir.z = 1f;
                    else
                        dir.z = -1f;
                }
                else
                    dir.z = 0f;
            }
#endif
            if (Input.GetKey(KeyCode.A))
                dir.x = -1f;
            else if (Input.GetKey(KeyCode.D))
                dir.x = 1f;
            else
                dir.x = 0f;
        }

        public void Updates(Transform transform, UControlsData data)
        {
            curDir = Vector3.SmoothDamp(curDir, dir, ref dirV, 0.2f);
            Vector3 d = transform.TransformDirection(curDir);
            if (data.hasGravity)
                controller.SimpleMove(d * speed);
            else
                controller.Move(d * speed * 0.02f);
        }
    }

    [AddComponentMenu("")]
    class UCoroutineScript : MonoBehaviour
    {
        static UCoroutineScript m_Instance;

        public static UCoroutineScript instance
        {
            get
            {
                Init();
                return m_Instance;
            }
        }

        static void Init()
        {
            if (m_Instance == null)
            {
                m_Instance = new GameObject("UCoroutine").AddComponent<UCoroutineScript>();
                m_Instance.gameObject.hideFlags = HideFlags.HideAndDontSave;
            }
        }

        void LateUpdate()
        {
            if (m_Instance != this)
                Destroy(this);
        }
    }
}
