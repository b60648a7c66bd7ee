/*
 * Copies this object's material color onto its Light every frame, so the light follows any color
 * change made to that material instance.
 */
using UnityEngine;

[System.Serializable]
public class MaterialColorLight : MonoBehaviour {
	private Light m_light;
	private Material m_mat;

	public void Awake () {
		m_light = (Light)GetComponent(typeof(Light));
		m_mat = ((Renderer)GetComponent(typeof(Renderer))).material;
	}

	public void Update () {
		m_light.color = m_mat.color;
	}
}
