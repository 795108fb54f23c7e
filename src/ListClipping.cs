/*
 * Every frame, packs the list's world position and visible-area size into a Vector4 and writes it
 * to the _ClipRect property of every listed material, but only when the value differs from the
 * last one written.
 */
using UnityEngine;


[ExecuteInEditMode]
public class ListClipping : MonoBehaviour
{

	public Material[] elementMaterials;
	public SlideList list;
	
	Vector4 lastVector;
	Vector4 currentVector;
	
	string shaderPropertyName = "_ClipRect";
	
	private void Update()
	{
		currentVector = CalculateRect();
		if (currentVector != lastVector)
		{
			lastVector = currentVector;
			for (int i = 0; i < elementMaterials.Length; i++)
			{
				elementMaterials[i].SetVector(shaderPropertyName, currentVector);
			}
		}
	}
	
	private Vector4 CalculateRect()
	{
		Vector2 position = list.transform.position;
		// x and y hold the list's world position; z and w hold the visible width and height.
		return new Vector4(position.x, position.y, list.VisibleArea.x, list.VisibleArea.y);
	}
}
