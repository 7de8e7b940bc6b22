/*
 * A projectile that applies its damage to the target at launch, then flies horizontally from the
 * attacker; once it passes the target it triggers the target's death if hp has reached 0, then
 * returns itself to the pool.
 */
using UnityEngine;

public class Attack : deEntity
{
	public float vx;
	public int damage;
	private Troop target;
	public int duration = 300;
	
	private void Awake()
	{
		anim = GetComponent<tk2dSpriteAnimator>();
		sprite = GetComponent<tk2dSprite>();
	}
	
	public void InitAttack(Troop agent, Troop target, int damage)
	{
		this.target = target;
		this.damage = damage;
		faceDirection = agent.faceDirection;
		target.hurt(damage);
		
		// Moves opposite to the sign of the attacker's sprite x scale at 2.8 units per second.
		vx = faceDirection*-2.8f;
		x = agent.x ;
		y = agent.y ;
		z = 0.1f;
		duration = 300;
	}
	
	private void exit()
	{
		GameObjectPool.Recycle(gameObject);
	}
	
	private void Update()
	{
		x += vx*Time.deltaTime;

		if(target != null)
		{
			// Positive once the projectile has passed target.x in its direction of travel, e.g. vx
			// -2.8 with x below target.x.
			if(vx*(x - target.x) > 0)
			{
				if(target.isLive && target.hp == 0)
				{	
					target.faceDirection = -faceDirection;
					target.die();
				}
				exit();
			}
		}
		else
		{
			exit();
		}

		// Counts Update calls, not seconds, so the lifetime depends on frame rate.
		if(duration-- < 0)
		{
			exit();
		}
	}
}
