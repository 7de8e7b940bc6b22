/*
 * Plays a troop's death. The sprite flashes white and turns black, and the troop hops under
 * gravity, except id 2, which stays in place. After about 0.667 s it hides the sprite, removes
 * this component and clears the troop's game, which disposes of the object.
 */
using UnityEngine;

public class Die : MonoBehaviour
{
	Troop troop;
	float vx;
	float vz;
	float g = -5.5f;
	float duration;
	float flashTime;
	
	private void OnEnable()
	{
		troop = GetComponent<Troop>();
		
		if(troop.id == 2)
		{
			vx = 0f;
			vz = 0f;
		}
		else
		{
			vx = troop.faceDirection*0.6f;
			vz = 1.8f;
		}
		
		duration = 0.667f;
		troop.sprite.color = Color.white;
		flashTime = 0.11f;
	}
	
	private void Update()
	{
		if(flashTime > 0)
		{
			flashTime -= Time.deltaTime;
			if(flashTime<0)
			{
				troop.sprite.color = Color.black;
			}
		}
		
		// Integrates only while airborne; once z drops below 0 it stays pinned at -0.01.
		if(troop.z >= 0)
		{
			vz += g * Time.deltaTime;
			troop.x += vx * Time.deltaTime;
			troop.z += vz * Time.deltaTime;
		}
		else
		{
			troop.z = -0.01f;
		}
		
		if(duration > 0)
		{
			duration -= Time.deltaTime;
		}
		else
		{
			DestroyMe();
		}
	}
	
	private void DestroyMe()
	{
		troop.alpha = 0;
		Destroy(this);
		troop.game = null;
	}
}
