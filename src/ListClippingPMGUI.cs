/*
 * Every frame, including in edit mode, sends the PMGUI list's position and visible size to each
 * listed material's _ClipRect property when the value has changed, so that shaders can clip list
 * elements.
 */
using UnityEngine;
using PM.Utils;

[ExecuteInEditMode]
public class ListClippingPMGUI : MonoBehaviour
{

	public Material[] elementMaterials;
	public SlideListPMGUI list;
	
	Vector4 lastVector;
	
	string shaderPropertyName = "_ClipRect";
	
	private void Update()
	{
		// Exceptions are caught and are logged only when PMLogger.DEBUG is set. For example, an
		// unassigned list or material throws a NullReferenceException, and this keeps that from
		// surfacing every frame.
		try
		{

			Vector4 currentVector = CalculateRect();
			if (currentVector != lastVector)
			{
				lastVector = currentVector;
				for (int i = 0; i < elementMaterials.Length; i++)
				{
					elementMaterials[i].SetVector(shaderPropertyName, currentVector);
				}
			}
		}
		catch (System.Exception e) 
		{
			if (PMLogger.DEBUG)
				PMLogger.Log("Exception: " + e.ToString(), this);
		}
	}
	
	private Vector4 CalculateRect()
	{
		Vector2 position = list.transform.position;
		return new Vector4(position.x, position.y, list.VisibleArea.x, list.VisibleArea.y);
	}
}
