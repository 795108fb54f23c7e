/*
 * Named input value holder that registers itself with PlayerInput in Awake and again on each
 * OnEnable. If no name is set, it uses the GameObject's name.
 */
using UnityEngine;

public class InputControll : MonoBehaviour
{
    public string name;		
		
	public float Value {get;set;}

    protected virtual void Awake()
    {
        if(string.IsNullOrEmpty(name))
            name = gameObject.name;

        PlayerInput.Instance.RegisterControll(this);
    }

    protected virtual void OnEnable()
    {
        PlayerInput.Instance.RegisterControll(this);
    }
}
