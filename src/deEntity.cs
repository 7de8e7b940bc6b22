/*
 * Base for positioned sprites: each LateUpdate maps x, y and a height z onto the transform, and
 * clearing game disposes of the object.
 */
using UnityEngine;

public class deEntity : Photon.MonoBehaviour
{
	public float x;
	public float y;
	public float z;

	private deEngine _game;

	public tk2dSpriteAnimator anim;
	public tk2dSprite sprite;

	public deEngine game { 
		get { return _game; }
		set { 
			// Unity's bool test treats a destroyed engine like null, which also disposes of this
			// object.
			if (value) {
				_game = value;
			} else {
				_game = null;
				destroyGameObject ();
			}
		}
	}

	public void destroyGameObject ()
	{
		// Networked objects are destroyed only by the master; all others go back to the pool.
		if (gameObject.GetComponent<PhotonView> () != null) {
			if (BattleNet.isMasterClient) {
				BattleNet.Destroy (gameObject);
			}
		} else {
			GameObjectPool.Recycle (gameObject);
		}
	}

	public void play(string id)
	{
		if(anim)
		{
			anim.Play(id);
		}
	}

	public virtual void step()
	{
	}

	public float alpha
	{
		set
		{
			Color c = sprite.color;
			c.a = value;
			sprite.color = c;
		}
	}
	
	public float faceDirection
	{
		get{return sprite.scale.x;}
		// Face direction is the sprite's x scale, so -1 mirrors it.
		set{sprite.scale = new Vector3(value, 1,1);}
	}
	
	
	private void LateUpdate()
	{
		// Height z lifts the sprite on screen, and the depth y*0.1 orders sprites by ground y,
		// e.g. y 2 gives depth 0.2.
		transform.position = new Vector3(x, y + z, y*0.1f);
	}
}
