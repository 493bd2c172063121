/*
 * Scrolls the renderer's main texture sideways once tmpTime falls below zero, so a positive
 * starting tmpTime acts as a delay.
 */
using UnityEngine;

public class AnimationScrollTextureX : MonoBehaviour {

		
	public float Speed = 0.25f;
	public float tmpTime;
	

	private void Start() {
	}

    
    void OnDisable()
    {
        tmpTime = 0;
    }

	private void OnDestroy() {
    }

	private void FixedUpdate() {
		tmpTime -= Time.deltaTime;
		if (tmpTime < 0)
		{
            // Offset equals Speed times tmpTime, so tmpTime -2 with Speed 0.25 gives -0.5.
            float offset = 0 - tmpTime * -Speed;
            GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offset,0);
		}
	}
}
