/*
 * On Awake, sets the attached Rigidbody's density to Density times 10; editor buttons set preset
 * densities, and a gizmo shows the resulting mass.
 */
using UnityEngine;

public class SetMassFromDensity : MonoBehaviour
{
	private void Awake()
	{
		Rigidbody component = base.GetComponent<Rigidbody>();
		if (component != null)
		{
			// For example, Water's 1 becomes SetDensity(10) and Granite's 2.6 becomes 26.
			component.SetDensity(this.Density * 10f);
		}
	}

	[SerializeField]
	private float Density = 1f;

	[EditorButton]
	private void Sponge()
	{
		this.Density = 0.25f;
	}

	[EditorButton]
	private void Water()
	{
		this.Density = 1f;
	}

	[EditorButton]
	private void Granite()
	{
		this.Density = 2.6f;
	}

	private void OnDrawGizmosSelected()
	{
		Rigidbody component = base.GetComponent<Rigidbody>();
		if (component != null)
		{
			GizmoUtils.DrawText(base.transform.position, string.Format("{0}", component.mass), Color.white);
		}
	}
}
