/*
 * Draws measurement lines after this camera renders, using one lazily created hidden material and
 * a single GL line batch that every Size.list entry adds its vertices to.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.Internal {
	[AddComponentMenu("")]
	[ExecuteInEditMode]
	internal class SizeCamera : MonoBehaviour {
		private Material m_LineMaterial;
		private void CreateLineMaterial() {
			if(!m_LineMaterial) {
				m_LineMaterial = new Material(Manager.settings.sizeShader);
				m_LineMaterial.hideFlags = HideFlags.HideAndDontSave;
				m_LineMaterial.shader.hideFlags = HideFlags.HideAndDontSave;
			}
		}
		private void OnPostRender() {
			CreateLineMaterial();
			m_LineMaterial.SetPass(0);
			GL.Begin(GL.LINES);
			GL.Color(Config.sizeLineColor);
			Size.list.ForEach(s => {
				s.DrawLine();
			});
			GL.End();
		}
	}
}
