using UnityEngine;

/// <summary>
/// This is for rotating things
/// </summary>
public class RotateThis : MonoBehaviour
{
	public float rotationSpeedX = 90f;
	public float rotationSpeedY;
	public float rotationSpeedZ;
	public float delay;
	public bool local = true;

	private float timeSinceStart;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		timeSinceStart += Time.deltaTime;
		
		if (timeSinceStart < delay)
		{
			return;
		}
	
		if (local)
		{
			// Speeds are degrees per second: 90 gives a quarter turn each second around the
			// object's own axes.
			transform.Rotate(new Vector3(rotationSpeedX,rotationSpeedY,rotationSpeedZ) * Time.deltaTime);	
		}
		
		if (!local)
		{
			// Same speeds, around world axes.
			transform.Rotate(new Vector3(rotationSpeedX,rotationSpeedY,rotationSpeedZ) * Time.deltaTime, Space.World);	
		}			
	}
}
