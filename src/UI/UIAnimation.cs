/*
 * Plays the sprites on this object's Image back and forth. Awake sorts them by name read as an
 * integer, so every sprite name must be a number. While playing, a coroutine adds frame time until
 * it passes m_Timestep, then steps one frame and turns around at either end.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    [RequireComponent(typeof(Image))]
    [AddComponentMenu("My Flying/UI/Animation")]
    public class UIAnimation : MonoBehaviour
    {
        [SerializeField]
        private List<Sprite> m_Sprites;
        [SerializeField]
        private float m_Timestep = 0.03f;

        private Image m_Image;
        private int m_CurFrame;
        private float m_Delta;
        public bool playOnAwake;
        private bool m_Forword;
        private Coroutine m_Cor;

        void Awake()
        {
            m_Image = GetComponent<Image>();
            m_Sprites = m_Sprites.OrderBy((sp) => int.Parse(sp.name)).ToList();
        }

        void OnEnable()
        {
            // Shows the remembered frame first, so re-enabling resumes where it stopped; an index
            // out of range wraps to 0.
            Play(m_CurFrame);
            if (playOnAwake)
                Play(true);
        }

        void OnDisable()
        {
            Play(false);
        }

        void Play(int iFrame)
        {
            if (iFrame >= m_Sprites.Count)
                iFrame = 0;
            m_Image.sprite = m_Sprites[iFrame];
            m_CurFrame = iFrame;
        }

        public void Play(bool value)
        {
            if (value)
                m_Cor = UCoroutine.Start(Internal_Play());
            else
                UCoroutine.Stop(m_Cor);
        }

        IEnumerator Internal_Play()
        {
            while (true)
            {
                m_Delta += Time.deltaTime;
                if (m_Delta > m_Timestep)
                {
                    m_Delta = 0;
                    // m_Forword starts false, and each end clamps and flips direction, so the end
                    // frames show twice: with three sprites, the frames shown from enable are 0,
                    // 0, 1, 2, 2, 1, 0, 0, 1.
                    if (m_Forword)
                        m_CurFrame += 1;
                    else
                        m_CurFrame -= 1;
                    if (m_CurFrame >= m_Sprites.Count)
                    {
                        m_CurFrame = m_Sprites.Count - 1;
                        m_Forword = false;
                    }
                    if (m_CurFrame < 0)
                    {
                        m_CurFrame = 0;
                        m_Forword = true;
                    }
                    Play(m_CurFrame);
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
