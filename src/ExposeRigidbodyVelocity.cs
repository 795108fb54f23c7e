using UnityEngine;

public class ExposeRigidbodyVelocity : MonoBehaviour {
	
	public Vector3 velo;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Copied every frame for inspection; the component needs a Rigidbody.
		velo = GetComponent<Rigidbody>().velocity;
	}
}
