/*
 * Moves and zooms the battle camera. A press that misses layer-5 colliders starts a drag that pans
 * the view, and pinch or scroll wheel zooms. Otherwise the camera follows the frontmost troop of
 * the local player's side. Dragging and LookCare set freeTime, which pauses following, and both
 * position and zoom ease toward their targets each frame.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{ 
	public static GameCamera instance;
	public bool follow = true;
	
	private DFE gm;
	private tk2dCamera tk2dCam;
	private Vector3 targetPosition;
	private float ppm = 220.0f;
	/// <summary>
	/// Fraction of the remaining distance covered per frame: 0.2 while dragging, 0.04 while
	/// following and 0.08 after LookCare.
	/// </summary>
	private float k = 0.2f;
	public float freeTime;

	private Vector3 hit_position = Vector3.zero;
	private Vector3 current_position = Vector3.zero; 
	private Vector3 camera_position = Vector3.zero;
	public Camera uiCamera;
	private bool canMoveMap = false;
	public int isLeft;

	private void Awake()
	{	
		instance = this;
		tk2dCam = GetComponent<tk2dCamera>();
		
		EasyTouch.On_PinchIn += On_PinchIn;
		EasyTouch.On_PinchOut += On_PinchOut;
	}
	
	private void Start()
	{
		gm = DFE.instance;
	}
	
	private void On_PinchIn (Gesture ges)
	{
		// Pinch clamps to 100–330, but Update clamps again to 80–300 every frame, so the zoom
		// never goes above 300.
		ppm -= ges.deltaPinch * 2;
		ppm = Mathf.Clamp(ppm, 100f, 330f);
	}
	
	private void On_PinchOut (Gesture ges)
	{
		ppm += ges.deltaPinch * 2;
		ppm = Mathf.Clamp(ppm, 100f, 330f);
	}

	void Update() 
	{
		if(!gm.gameRunning)
		{
			return;
		}

		// Slots 1 and 3 are the left side.
		isLeft = (PlayerInstance.selfPosition == 1 || PlayerInstance.selfPosition == 3) ? 1 : 0;

		if (Input.GetMouseButtonDown(0))
		{
			Ray ray = uiCamera.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			
			// Mask 32 selects layer 5 only, so a press on such a collider does not start a drag.
			if (!Physics.Raycast(ray, out hit, 1000, 32))
			{
				canMoveMap = true;
				hit_position = Input.mousePosition;
				camera_position = transform.position;
			}
		}
		
		if (Input.GetMouseButton(0) && canMoveMap) 
		{
			current_position = Input.mousePosition;
			MoveMap();
		}
		if(Input.GetMouseButtonUp(0))
		{
			canMoveMap = false;
		}


		DoFollow();

		if(Input.GetAxis("Mouse ScrollWheel") < 0)
		{
			ppm -= 10f;
		}
		
		if(Input.GetAxis("Mouse ScrollWheel") > 0)
		{
			ppm += 10f;
		}
		ppm = Mathf.Clamp(ppm, 80f, 300f);
		// Zoom closes 10% of the gap per frame, e.g. going from 220 toward 300 it reaches 228 on
		// the first frame.
		tk2dCam.CameraSettings.orthographicPixelsPerMeter += (ppm - tk2dCam.CameraSettings.orthographicPixelsPerMeter)*0.1f;
	}
	private void MoveMap()
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint(current_position) - Camera.main.ScreenToWorldPoint(hit_position);
		// Scaled by -1.5 so the view moves opposite to the finger and 1.5 times as far: dragging 2
		// units right moves the target 3 units left.
		pos = pos * -1 * 1.5f;
		targetPosition = camera_position + pos;
		targetPosition.z = 0;
		freeTime = 2f;
		k = 0.2f;
	}

	private void DoFollow()
	{
		if(freeTime > 0)
		{
			freeTime -= Time.deltaTime;
		}
		else if(follow)
		{
			k = 0.04f;
			Troop nearest = null;
			
			// Follows the most advanced troop of the local side: the largest x in teamA on the
			// left, the smallest x in teamB on the right. If that troop is a base unit, the camera
			// targets the local player's base instead.
			if(isLeft == 1)
			{
				//team a -> team b
				float mx = float.NegativeInfinity;
				
				foreach(Troop o in gm.teamA)
				{
					if(o.transform.position.x > mx)
					{
						mx = o.transform.position.x;
						nearest = o;
					}
				}
			}
			else
			{
				//team b -> team a
				float mx = float.PositiveInfinity;
				
				foreach(Troop o in gm.teamB)
				{
					if(o.transform.position.x < mx)
					{
						mx = o.transform.position.x;
						nearest = o;
					}
				}
			}

			if(nearest!=null && PlayerInstance.selfBoss != null)
			{
				targetPosition = nearest.id == 16 ? PlayerInstance.selfBoss.transform.position : nearest.transform.position;
				targetPosition.z = 0;
			}
		}
		
		// The target is kept within x -8..8 and y -4..4, and the camera stays 5 units back on z.
		targetPosition.x = Mathf.Clamp(targetPosition.x, -8f, 8f);
		targetPosition.y = Mathf.Clamp(targetPosition.y, -4f, 4f);
		transform.position += (targetPosition + new Vector3(0,0,-5)-transform.position) * k;
	}

	public void Reset()
	{
		transform.position = Vector3.zero;
		ppm = 220f;
		freeTime = 0;
	}

	public void LookCare(Vector3 pos)
	{
		// Update cuts 330 to 300 on the next frame.
		ppm = 330;
		freeTime = 2.0f;
		k = 0.08f;
		targetPosition = pos;
	}
}
