/*
 * Full-screen image viewer created through the static Open, which closes any current viewer,
 * instantiates the prefab from Manager.prefabs and starts a coroutine that fades in, then loads
 * the image from the local cache or downloads and caches it. Each frame, Update handles Escape, a
 * short tap to close, and pinch or mouse-wheel zoom limited to one to four times the starting
 * canvas scale. It also eases the scroll view toward positions set through the normalized-position
 * setters. Close fires closeEvent, stops the open coroutine, disables Update, then fades and
 * shrinks the viewer to zero before destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// 图片查看器
/// </summary>
namespace VELNELIA
{
	namespace VALDEZO
	{
		using Debug = UDebug;

        /// <summary>
        /// Float回调
        /// </summary>
		public delegate void FloatCallback(float v);

		/// <summary>
		/// 关闭回调
		/// </summary>
        public delegate void Callback();

		/// <summary>
		/// Vector2回调
		/// </summary>
        public delegate void Vector2Callback(Vector2 val);

        /// <summary>
        /// 图片查看器类，挂载在PictureViewer预制上
        /// </summary>
        [AddComponentMenu("")]
		public sealed class PictureViewer : MonoBehaviour, IBeginDragHandler, IEventSystemHandler, IEndDragHandler
		{
            /// <summary>
            /// 关闭事件
            /// </summary>
            public Callback closeEvent;

            /// <summary>
            /// 滚动值改变事件
            /// </summary>
            public Vector2Callback onScrollValueChange;
		
            /// <summary>
            /// 比例改变事件
            /// </summary>
            public static FloatCallback scaleEvent = null;

            /// <summary>
            /// 当前图片查看器
            /// </summary>
            public static PictureViewer current { get; private set; }

			[SerializeField]
			CanvasScaler m_CanvasScaler;

			[SerializeField]
			ScrollRect m_ScrollRect;

			[SerializeField]
			GameObject m_LoadError;

			[SerializeField]
			RawImage m_Image;

            [SerializeField]
            RectTransform m_ImageRectTransform;

			[SerializeField]
			Slider m_ProgressBar;

			[SerializeField]
			Text m_ProgressText;

			[SerializeField]
			GameObject m_Progress;

			[SerializeField]
			CanvasGroup m_CanvasGroup;

			/// <summary>
			/// Finger distance in pixels from the previous frame while pinching.
			/// </summary>
			float m_LastDis;
			/// <summary>
			/// Target canvas scale; Update smooths the scaler's scaleFactor toward it.
			/// </summary>
			float m_Scale = 1;
			float m_ScaleVelocity;
			/// <summary>
			/// Scale at Awake; zoom stays between this value and four times it.
			/// </summary>
			float m_AwakeScale = 1;
			/// <summary>
			/// Time and position of the last press, which Click uses to tell a tap from a drag.
			/// </summary>
			float m_ClickTime;
            Vector3 m_ClickPos = Vector3.zero;
			/// <summary>
			/// m_VNP and m_HNP are scroll targets, m_VNPV and m_HNPV their SmoothDamp velocities,
			/// and m_AutoMote is set while they are being approached.
			/// </summary>
			float m_VNP;
			float m_VNPV;
			bool m_AutoMote;
			float m_HNP;
			float m_HNPV;
			/// <summary>
			/// Set between drag begin and end; Update skips tapping, zoom and auto-scroll while it
			/// is set.
			/// </summary>
			bool m_OnDrag = false;
			/// <summary>
			/// Control state saved when a pinch starts and restored when it ends.
			/// </summary>
			bool m_LastControlsCanCtrl;
			bool m_CanBeCancel = true;

			/// <summary>
			/// Static, so it holds the load coroutine of the most recently opened viewer.
			/// </summary>
			static Coroutine m_OpenCor;

            /// <summary>
            /// 比例
            /// </summary>
			public float scale
            {
                get { return m_Scale; }
                set { m_Scale = value; }
            }

            /// <summary>
            /// 横向标准位置
            /// </summary>
			public float horizontalNormalizedPosition
			{
				get{
					return m_ScrollRect.horizontalNormalizedPosition;
				}
				set{
                    // Setting a position does not move the view at once; Update eases toward it.
                    m_AutoMote = true;
                    m_HNP = value;
                }
			}

            /// <summary>
            /// 纵向标准位置
            /// </summary>
			public float verticalNormalizedPosition
			{
				get{
					return m_ScrollRect.verticalNormalizedPosition;
				}
				set{
                    m_AutoMote = true;
                    m_VNP = value;
                }
			}

            /// <summary>
            /// Canvas组
            /// </summary>
            public CanvasGroup canvasGroup
			{
				get{
					return m_CanvasGroup;
				}
			}

			/// <summary>
			///是否可以取消
			/// </summary>
			public bool canBeCancel
			{
				get{
					return m_CanBeCancel;
				}
				set{m_CanBeCancel = value;}
			}

            /// <summary>
            /// 当前纹理对象
            /// </summary>
            public IDLTexture texture
            {
                get;
				private set;
            }

			void Awake()
			{
                // Target and minimum both start from the scaler's factor at creation.
                m_Scale = m_CanvasScaler.scaleFactor;
                m_AwakeScale = m_CanvasScaler.scaleFactor;
				m_ScrollRect.onValueChanged.AddListener(OnScrollValueChange);
             }

            void OnScrollValueChange(Vector2 v2)
            {
                if(onScrollValueChange != null)
                {
                    onScrollValueChange(v2);
                }
            }

			public void OnBeginDrag(PointerEventData eventData)
			{
				m_AutoMote = false;
				m_OnDrag = true;
			}
			
			public void OnEndDrag(PointerEventData eventData)
			{
				m_OnDrag = false;
			}

            void Update()
			{
				// Escape closes whichever viewer is current, which may be another instance than
				// this one.
				if(canBeCancel && PictureViewer.current != null)
				{
					if(Input.GetKeyDown(KeyCode.Escape))
					{
                        current.Close();
                        current = null;
					}
				}

				if(m_OnDrag)
				{
					return;
				}
				if(Click())
				{
					Close();
					m_AutoMote = false;
				}

				// Each pixel of change in finger distance adds 0.001 to the scale: fingers moving
				// from 200 to 300 pixels apart add 0.1.
				if(Input.touchCount == 2)
				{
					m_AutoMote = false;
					Touch t0 = Input.GetTouch(0);
					Touch t1 = Input.GetTouch(1);
					float distance = Vector3.Distance(t0.position, t1.position);
					if(t1.phase == TouchPhase.Began)
					{
						m_LastDis = distance;
						m_ScrollRect.enabled = false;
						// The earlier control state is saved when the pinch starts and restored when
						// a finger ends or is cancelled (the last two phases).
						m_LastControlsCanCtrl = UControls.canCtrl;
					}
					if(t1.phase >= TouchPhase.Ended || t0.phase >= TouchPhase.Ended)
					{
						m_ScrollRect.enabled = true;
                        UControls.canCtrl = m_LastControlsCanCtrl;
					}
					m_Scale += (distance - m_LastDis) * 0.001f;
					m_LastDis = distance;
				}
				else
				{
					// Without two touches, the mouse wheel axis is added to the scale directly.
					float scrollWheel = Input.GetAxis("Mouse ScrollWheel");
					if(scrollWheel != 0)
					{
						m_AutoMote = false;
					}
					m_Scale += scrollWheel;
				}

				// With a starting scale of 1, the target stays within 1 to 4.
				m_Scale = Mathf.Clamp(m_Scale, m_AwakeScale, m_AwakeScale * 4);

				if(m_Scale != m_CanvasScaler.scaleFactor)
				{
					// Eases over about 0.05 s and snaps to the target within 0.01, so the
					// comparison above can become equal and the easing stops.
					m_CanvasScaler.scaleFactor = Mathf.SmoothDamp(m_CanvasScaler.scaleFactor, m_Scale, ref m_ScaleVelocity, 0.05f);
                    if (Mathf.Abs(m_Scale - m_CanvasScaler.scaleFactor) < 0.01f)
					{
                        m_CanvasScaler.scaleFactor = m_Scale;
                    }
				}

				// Auto-scroll ends when both positions have snapped to their targets, or as soon
				// as the user drags, pinches or scrolls.
				if(m_AutoMote)
				{
					if(m_HNP != m_ScrollRect.horizontalNormalizedPosition)
					{
						m_ScrollRect.horizontalNormalizedPosition = Mathf.SmoothDamp(m_ScrollRect.horizontalNormalizedPosition, m_HNP, ref m_HNPV, 0.1f);
						if(Mathf.Abs(m_HNP - m_ScrollRect.horizontalNormalizedPosition) < 0.01f)
						{
							m_ScrollRect.horizontalNormalizedPosition = m_HNP;
							m_HNPV = 0;
						}
					}
					if(m_VNP != m_ScrollRect.verticalNormalizedPosition)
					{
						m_ScrollRect.verticalNormalizedPosition = Mathf.SmoothDamp(m_ScrollRect.verticalNormalizedPosition, m_VNP, ref m_VNPV, 0.1f);
						if(Mathf.Abs(m_VNP - m_ScrollRect.verticalNormalizedPosition) < 0.01f)
						{
							m_ScrollRect.verticalNormalizedPosition = m_VNP;
							m_VNPV = 0;
						}
					}
					if(m_VNP == m_ScrollRect.verticalNormalizedPosition && m_HNP == m_ScrollRect.horizontalNormalizedPosition)
					{
						m_AutoMote = false;
					}
				}
			}

			/// <summary>
			/// Once a tap starts closing, later taps are ignored.
			/// </summary>
			bool m_IsClosing = false;
			/// <summary>
			/// A tap is a left-button release within 0.3 s and 15 pixels of its press; it returns
			/// true at most once per viewer.
			/// </summary>
			bool Click()
			{
				if(canBeCancel == false || m_IsClosing)
				{
					return false;
				}
				if(Input.GetMouseButtonDown(0))
				{
					m_ClickTime = Time.time;
					m_ClickPos = Input.mousePosition;
                }
				if(Input.GetMouseButtonUp(0) && Time.time - m_ClickTime < 0.3f && Vector3.Distance(Input.mousePosition, m_ClickPos) < 15)
				{
					m_IsClosing = true;
					return true;
				}
				return false;
			}

			/// <summary>
			/// 打开图片查看器，创建图片查看器
			/// </summary>
			/// <returns>返回创建的图片查看器</returns>
			public static PictureViewer Open(IDLTexture texture)
			{
				// The old viewer starts closing before the new instance becomes current and starts
				// its load.
				if(PictureViewer.current != null)
				{
                    current.Close();
                    current = null;
                }
                current = Instantiate(Manager.prefabs.pictureViewer);
                current.texture = texture;
                m_OpenCor = UCoroutine.Start(current.Internal_Load(texture));
				return current;
			}

			/// <summary>
			/// 关闭图片查看器
			/// </summary>
			public void Close()
			{
				// closeEvent runs before the fade begins.
				if(closeEvent != null)
				{
					closeEvent();
				}
                // Stops any running download or fade-in so it does not touch a viewer being
                // destroyed, and Update's zoom so it does not hold the scale the close shrinks.
                UCoroutine.Stop(m_OpenCor);
                enabled = false;
				UCoroutine.Start(Internal_Close());
			}

			IEnumerator Internal_Close()
			{
                // Alpha and scale fall linearly to zero over 0.3 s: after 0.15 s factor is 0.5,
                // alpha 0.5 and scale half its value at close.
                float factor = 1;
                float scale = m_Scale;
				while(factor != 0)
				{
                    try
                    {
                        factor -= Time.deltaTime / 0.3f;
                        factor = Mathf.Clamp01(factor);
                        canvasGroup.alpha = factor;
                        m_Scale = Mathf.Lerp(scale, 0, 1 - factor);
                        m_CanvasScaler.scaleFactor = m_Scale;
                    }catch
                    {
                        // Any exception, such as one from an object already destroyed, ends the
                        // fade at once.
                        factor = 0;
                    }
                    yield return new WaitForEndOfFrame();
				}
				// Frees the shown texture, no longer referenced, before the viewer object is destroyed
				// (the image may be gone already, like the fade's objects above).
				if (m_Image != null) m_Image.texture = null;
				yield return Resources.UnloadUnusedAssets();
                try
                {
                    // Errors from destruction are ignored, for example when the object is already
                    // gone.
                    DestroyImmediate(gameObject);
                }
                catch
                {

                }
            }

			/// <summary>
			/// Fades in over 0.3 s before loading, so the progress bar or image appears only once
			/// the viewer is opaque.
			/// </summary>
			IEnumerator Internal_Load(IDLTexture texture)
			{
                m_Progress.SetActive(false);
				float factor = 0;
				while(factor != 1)
				{
					factor += Time.deltaTime / 0.3f;
					factor = Mathf.Clamp01(factor);
					canvasGroup.alpha = factor;
					yield return new WaitForEndOfFrame();
				}

				Texture2D tex = null;
				// The cache path is the image folder plus texture.name; a hit decodes the stored
				// bytes, a miss posts id, type, media type and name to the download URL and writes
				// the bytes to the same path.
				string cachePath = Config.imageFolder + "/" + texture.name;
				if (Cache.Exists(cachePath))
				{
					m_Progress.SetActive(false);
					// The 2×2 texture only holds the result; LoadImage resizes it to the image's
					// size.
					tex = new Texture2D(2, 2);
					tex.LoadImage(Cache.Read(cachePath));
                    yield return Resources.UnloadUnusedAssets();
					yield return new WaitForEndOfFrame();
				}
				else
				{
					m_Progress.SetActive(true);
					WWWForm form = new WWWForm ();
					form.AddField("downloadId", texture.id);
					form.AddField("downloadType", (int)texture.type);
					form.AddField("mediaType", (int)texture.mediaType);
					form.AddField ("fileName", texture.name);
					UWWW www = new UWWW(Config.url + Config.downloadURL, form);
					while (www.isDone == false) {
						m_ProgressText.text = Mathf.RoundToInt (www.progress * 100).ToString () + "%";
						m_ProgressBar.value = www.progress;
						yield return new WaitForEndOfFrame ();
					}
					// On a failed download the error object replaces the progress bar and nothing
					// is written to the cache.
					if (string.IsNullOrEmpty (www.error) == false) {
						Debug.LogFormat("下载图片出错：{0}", www.error);
                        m_LoadError.SetActive(true);
                        m_Progress.SetActive(false);
                        yield break;
					}
					tex = www.textureNonReadable;
					Cache.Write(cachePath, www.bytes);
				}

				m_Progress.SetActive(false);
				m_Image.gameObject.SetActive(true);
                m_Image.texture = tex;
                float texH = tex.height;
                float texW = tex.width;
                // Larger images are scaled to fit by their longer side, keeping the aspect ratio:
                // 4000×2000 on a 1920-wide screen becomes 1920×960. Smaller images keep their
                // pixel size.
                if (texH > Screen.height || texW > Screen.width)
                {
                    if (texW > texH)
                    {
                        float scale = Screen.width / texW;
                        texW = Screen.width;
                        texH = Mathf.RoundToInt(texH * scale);
                    }
                    else
                    {
                        float scale = Screen.height / texH;
                        texH = Screen.height;
                        texW = Mathf.RoundToInt(texW * scale);
                    }
                }
                m_ImageRectTransform.sizeDelta = new Vector2(texW, texH);
            }
        }
    }
}
