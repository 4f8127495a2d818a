/*
 * Builds the VR copies of the scene's labels. On Awake a coroutine gathers the Label and Label3D
 * components of four label groups: supports, roads, building numbers and introductions. It keeps
 * only those whose own object is active and instantiates a matching VR prefab for each under that
 * category's container. One group is handled per frame. The container names matter, because each
 * VR label chooses its scaling centre from its parent's name.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VR3DLabelRoot : MonoBehaviour
	{
		public GameObject prefabLabelNormal;
		public GameObject prefabLabelBuildNum;
		public GameObject prefabLabelIcon;
		public Transform transSupports;
		public Transform transRoads;
		public Transform transBuildingNumbers;
		public Transform transIntroductions;

		private void Awake()
		{
			StartCoroutine(CoroutineInitLabels());
		}

		private IEnumerator CoroutineInitLabels()
		{
			// includeInactive true finds labels anywhere under the group; the filter then drops
			// those that are switched off themselves.
			Label[] supportLabels = Manager.main.supports.labelGroup.GetComponentsInChildren<Label>(true);
			Label3D[] supportLabel3Ds = Manager.main.supports.labelGroup.GetComponentsInChildren<Label3D>(true);
			Instantiate3DLabels(FilterActiveLabels(supportLabels), FilterActiveLabel3Ds(supportLabel3Ds), transSupports);
			// Spreads the work over four frames instead of instantiating every label in one.
			yield return new WaitForEndOfFrame();
			Label[] roadLabels = Manager.main.roads.labelGroup.GetComponentsInChildren<Label>(true);
			Label3D[] roadLabel3Ds = Manager.main.roads.labelGroup.GetComponentsInChildren<Label3D>(true);
			Instantiate3DLabels(FilterActiveLabels(roadLabels), FilterActiveLabel3Ds(roadLabel3Ds), transRoads);
			yield return new WaitForEndOfFrame();
			Label[] buildNumLabels = Manager.main.roomType.labelGroup.GetComponentsInChildren<Label>(true);
			Label3D[] buildNumLabel3Ds = Manager.main.roomType.labelGroup.GetComponentsInChildren<Label3D>(true);
			Instantiate3DLabels(FilterActiveLabels(buildNumLabels), FilterActiveLabel3Ds(buildNumLabel3Ds), transBuildingNumbers);
			yield return new WaitForEndOfFrame();
			Label[] introductionLabels = Manager.main.intro.labelGroup.GetComponentsInChildren<Label>(true);
			Label3D[] introductionLabel3Ds = Manager.main.intro.labelGroup.GetComponentsInChildren<Label3D>(true);
			Instantiate3DLabels(FilterActiveLabels(introductionLabels), FilterActiveLabel3Ds(introductionLabel3Ds), transIntroductions);
		}

		private void Instantiate3DLabels(Label[] labels, Label3D[] label3Ds, Transform transParent)
		{
			// Shared across iterations but always reassigned before it is read.
			string text = null;
			foreach (Label label in labels)
			{
				// A style without a case here creates nothing.
				switch (label.style)
				{
				case Label.Style.Normal:
				{
					// Created at the origin and parented with its world position kept, then moved
					// onto the source label's world position.
					GameObject go = Object.Instantiate(prefabLabelNormal, Vector3.zero, Quaternion.identity);
					go.GetComponent<RectTransform>().SetParent(transParent);
					go.name = label.name;
					go.transform.position = label.transform.position;
					VR3DLabelNormal vrLabel = go.GetComponent<VR3DLabelNormal>();
					text = label.text;
					// A null or empty label text falls back to the object name, so every label
					// shows something.
					if (string.IsNullOrEmpty(text))
					{
						text = label.name;
					}
					vrLabel.Init(text);
					// Activation comes last, so the label's OnEnable sees its final parent and
					// position.
					go.SetActive(true);
					break;
				}
				case Label.Style.Build:
				{
					GameObject go = Object.Instantiate(prefabLabelBuildNum, Vector3.zero, Quaternion.identity);
					go.GetComponent<RectTransform>().SetParent(transParent);
					go.name = label.name;
					go.transform.position = label.transform.position;
					VR3DLabelBuild vrLabel = go.GetComponent<VR3DLabelBuild>();
					text = label.text;
					if (string.IsNullOrEmpty(text))
					{
						text = label.name;
					}
					vrLabel.Init(text);
					go.SetActive(true);
					break;
				}
				case Label.Style.Icon:
				{
					GameObject go = Object.Instantiate(prefabLabelIcon, Vector3.zero, Quaternion.identity);
					go.GetComponent<RectTransform>().SetParent(transParent);
					go.name = label.name;
					go.transform.position = label.transform.position;
					VR3DLabelIcon vrLabel = go.GetComponent<VR3DLabelIcon>();
					text = label.text;
					if (string.IsNullOrEmpty(text))
					{
						text = label.name;
					}
					vrLabel.Init(text, label.icon);
					go.SetActive(true);
					break;
				}
				}
			}
			// Label3D is handled in only two forms, normal and build number, and both reuse the
			// prefabs used for Label.
			foreach (Label3D label3D in label3Ds)
			{
				switch (label3D.style)
				{
				case LabelStyle.Normal:
				{
					GameObject go = Object.Instantiate(prefabLabelNormal, Vector3.zero, Quaternion.identity);
					go.GetComponent<RectTransform>().SetParent(transParent);
					go.name = label3D.name;
					go.transform.position = label3D.transform.position;
					VR3DLabelNormal vrLabel = go.GetComponent<VR3DLabelNormal>();
					text = label3D.text;
					if (string.IsNullOrEmpty(text))
					{
						text = label3D.name;
					}
					vrLabel.Init(text);
					go.SetActive(true);
					break;
				}
				case LabelStyle.BuildNumber:
				{
					GameObject go = Object.Instantiate(prefabLabelBuildNum, Vector3.zero, Quaternion.identity);
					go.GetComponent<RectTransform>().SetParent(transParent);
					go.name = label3D.name;
					go.transform.position = label3D.transform.position;
					VR3DLabelBuild vrLabel = go.GetComponent<VR3DLabelBuild>();
					text = label3D.text;
					if (string.IsNullOrEmpty(text))
					{
						text = label3D.name;
					}
					vrLabel.Init(text);
					go.SetActive(true);
					break;
				}
				}
			}
		}

		private Label[] FilterActiveLabels(Label[] labels)
		{
			// Returns a new array; an empty input gives an empty array.
			System.Collections.Generic.List<Label> list = new System.Collections.Generic.List<Label>();
			foreach (Label label in labels)
			{
				// activeSelf ignores the parents, so a label that is active itself but sits under
				// an inactive parent is still kept.
				if (label.gameObject.activeSelf)
				{
					list.Add(label);
				}
			}
			return list.ToArray();
		}

		private Label3D[] FilterActiveLabel3Ds(Label3D[] label3Ds)
		{
			System.Collections.Generic.List<Label3D> list = new System.Collections.Generic.List<Label3D>();
			foreach (Label3D label3D in label3Ds)
			{
				if (label3D.gameObject.activeSelf)
				{
					list.Add(label3D);
				}
			}
			return list.ToArray();
		}
	}
}
