/*
 * Draws a dimension marker: a line of a given length along the object's up axis, with a tick at
 * each end and a value label on both faces. Refresh creates the hidden labels and the font when
 * they are missing, and stores the line's world points. DrawLine emits those stored points, so
 * Refresh must run after any move before drawing. Every enabled instance is kept in the static
 * list, and because of ExecuteInEditMode this also happens in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    [ExecuteInEditMode]
    [AddComponentMenu("Example Studio/Size")]
    public class Size : MonoBehaviour
    {
        public enum Unit
        {
            Meter,
            Millimeter,
        }
        [SerializeField]
        Unit m_Unit = Unit.Meter;
        [SerializeField, HideInInspector]
        TextMesh m_TextMeshFront = null;
        [SerializeField, HideInInspector]
        TextMesh m_TextMeshBack = null;

        /// <summary>
        /// 间距
        /// </summary>
        [SerializeField]
        float m_Offset = 3;
        /// <summary>
        /// 距离
        /// </summary>
        [SerializeField]
        float m_Distance = 3;
        /// <summary>
        /// 显示的距离值
        /// </summary>
        [SerializeField]
        float m_ShowValue = 3;

        [SerializeField, HideInInspector]
        Font m_Font = null;

        Vector3 m_Start = Vector3.zero;
        Vector3 m_End = Vector3.zero;
        Vector3 m_LeftStart = Vector3.zero;
        Vector3 m_LeftEnd = Vector3.zero;
        Vector3 m_RightStart = Vector3.zero;
        Vector3 m_RightEnd = Vector3.zero;

        /// <summary>
        /// Registry of enabled instances, kept by OnEnable and OnDisable, for code that draws every
        /// marker.
        /// </summary>
        public static List<Size> list = new List<Size>();


        /// <summary>
        /// Tick geometry: each tick runs from endLength*0.7 = 0.35 behind its end point to
        /// endLength*endCenter = 0.15 in front of it, along the forward axis.
        /// </summary>
        public const float endLength = 0.5f;
        public const float endCenter = 0.3f;

        public const int fontSize = 28;
        public const float characterSize = 0.3f;

        public float offset { get { return m_Offset; } set { m_Offset = value;Refresh(); } }
        public float distance { get { return m_Distance; } set { m_Distance = value; Refresh(); } }
        public float showValue { get { return m_ShowValue; } set { m_ShowValue = value;Refresh(); } }
        /// <summary>
        /// This setter does not call Refresh, unlike the others, so a new unit shows at the next
        /// Refresh.
        /// </summary>
        public Unit unit { get { return m_Unit; } set { m_Unit = value; } }

        /// <summary>
        /// Recomputes everything from the current transform, so it can be called repeatedly. Labels
        /// and the font are only created when missing, then re-styled on every call.
        /// </summary>
        public void Refresh()
        {
            if (m_TextMeshFront == null)
            {
                m_TextMeshFront = new GameObject(GetInstanceID().ToString() + "Front").AddComponent<TextMesh>();
                // These flags keep the label objects out of the hierarchy and out of saved scenes,
                // so they exist only while this component keeps them.
                m_TextMeshFront.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSave | HideFlags.NotEditable;
                m_TextMeshFront.anchor = TextAnchor.LowerCenter;
                m_TextMeshFront.alignment = TextAlignment.Center;
                m_TextMeshFront.fontSize = fontSize;
                m_TextMeshFront.characterSize = characterSize;
            }

            if (m_TextMeshBack == null)
            {
                m_TextMeshBack = new GameObject(GetInstanceID().ToString() + "Back").AddComponent<TextMesh>();
                m_TextMeshBack.gameObject.hideFlags = HideFlags.HideInHierarchy | HideFlags.DontSave | HideFlags.NotEditable;
                m_TextMeshBack.anchor = TextAnchor.LowerCenter;
                m_TextMeshBack.alignment = TextAlignment.Center;
                m_TextMeshBack.fontSize = fontSize;
                m_TextMeshBack.characterSize = characterSize;
            }
            if (m_Font == null)
            {
                // Created once per component and shared by both labels. The text shader is loaded
                // from Resources.
                m_Font = Font.CreateDynamicFontFromOSFont("Arial", 8);
                m_Font.material.shader = Resources.Load<Shader>(@"Shaders/SizeText");
            }
            m_TextMeshBack.font = m_Font;
            m_TextMeshFront.font = m_Font;

            m_TextMeshFront.GetComponent<MeshRenderer>().material = m_Font.material;
            m_TextMeshBack.GetComponent<MeshRenderer>().material = m_Font.material;

            m_TextMeshFront.gameObject.layer = gameObject.layer;
            m_TextMeshBack.gameObject.layer = gameObject.layer;

            m_TextMeshFront.color = Config.sizeTextColor;
            m_TextMeshBack.color = Config.sizeTextColor;

            var trans = transform;
            // Example: at the origin, with no rotation and offset and distance both 3, the start
            // is (0,0,3), the end is (0,3,3) and the labels sit at the center (0,1.5,3).
            m_Start = trans.position + trans.rotation * Vector3.forward * offset;
            m_End = trans.rotation * Vector3.up * distance + m_Start;

            // With the same example, the start tick runs from (0,0,2.65) to (0,0,3.15).
            m_LeftStart = m_Start - trans.rotation * Vector3.forward * endLength * 0.7f;
            m_LeftEnd = m_Start + trans.rotation * Vector3.forward * endLength * endCenter;

            m_RightStart = m_End - trans.rotation * Vector3.forward * endLength * 0.7f;
            m_RightEnd = m_End + trans.rotation * Vector3.forward * endLength * endCenter;

            Vector3 center = (m_Start + m_End) * 0.5f;
            m_TextMeshFront.transform.position = center;
            m_TextMeshBack.transform.position = center;
            // The front label faces along the local right axis and the back label faces along its
            // opposite, with local forward as up for both. This keeps the text readable from
            // either side of the line.
            m_TextMeshFront.transform.rotation = Quaternion.LookRotation(trans.rotation * Vector3.right, trans.rotation * Vector3.forward);
            m_TextMeshBack.transform.rotation = Quaternion.LookRotation(trans.rotation * Vector3.right * -1, trans.rotation * Vector3.forward);

            // Only Meter adds the " m" suffix. Millimeter and any other value show the bare
            // number.
            if (unit == Unit.Meter)
            {
                m_TextMeshFront.text = showValue.ToString() + " m";
                m_TextMeshBack.text = showValue.ToString() + " m";
            }
            else if (unit == Unit.Millimeter)
            {
                m_TextMeshFront.text = showValue.ToString();
                m_TextMeshBack.text = showValue.ToString();
            }
            else
            {
                m_TextMeshFront.text = showValue.ToString();
                m_TextMeshBack.text = showValue.ToString();
            }

        }

        /// <summary>
        /// Emits the three segments, main line and two ticks, as vertex pairs from the last
        /// Refresh. The caller must already be inside a GL.Begin(GL.LINES) block.
        /// </summary>
        public void DrawLine()
        {
            GL.Vertex3(m_Start.x, m_Start.y, m_Start.z);
            GL.Vertex3(m_End.x, m_End.y, m_End.z);
            GL.Vertex3(m_LeftStart.x, m_LeftStart.y, m_LeftStart.z);
            GL.Vertex3(m_LeftEnd.x, m_LeftEnd.y, m_LeftEnd.z);
            GL.Vertex3(m_RightStart.x, m_RightStart.y, m_RightStart.z);
            GL.Vertex3(m_RightEnd.x, m_RightEnd.y, m_RightEnd.z);
        }

        private void OnEnable()
        {
            // The Contains check stops a duplicate entry when the component is enabled again.
            if (!list.Contains(this))
                list.Add(this);
            Refresh();
        }

        /// <summary>
        /// Takes this Size out of the shared list and destroys the label objects built in Refresh.
        /// </summary>
        private void OnDisable()
        {
            if (list.Contains(this))
                list.Remove(this);
            // Refresh's null checks rebuild both labels the next time the component is enabled.
            if (m_TextMeshBack != null)
            {
                DestroyImmediate(m_TextMeshBack.gameObject);
            }
            if (m_TextMeshFront != null)
            {
                DestroyImmediate(m_TextMeshFront.gameObject);
            }
        }

    }

}
