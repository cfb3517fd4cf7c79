/*
 * Steers one ship each frame through a looping list of navigation actions (NavActions), running
 * only the action at NavActionIndex. Each action method advances or rewinds the index once its
 * goal is met or its target is lost. ActionStep holds that action's sub-state and is reset
 * whenever the index moves. CurTarget and TargetDest are shared between actions: search actions
 * fill them, and the movement, orbit, face, dock and repair actions consume them. Start tunes
 * speeds once per object, while OnEnable restarts the action list on every activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NavigationControl : MonoBehaviour
{
    public bool Unidirectional;

	public Transform Home;
	private HangerControl HomeHangerControl;

	[Header("Flight Settings")]
	public float MaxSpeed = 5.0f;
	public float CurSpeed = 1.0f;
	public float TuningRandomness = 1.2f;
	public float Acceleration = 0.2f;
	public float Deceleration = 0.5f;
	public float TurnSpeed = 1.0f;

	public enum NagivationAction
	{
		Standby,
		FindNewVector3,
		MoveToTransform,
		MoveToVector3,
		OrbitTarget,
		OrbitFacingTarget,
		FindNewTargetTransformLoop,		
		FaceTargetTransform,
		Dock,
		FindNewTargetTransformOnce,
		FindThenRepairATarget
	}

	[Header("Nav Actions")]
	public int NavActionIndex;
	public NagivationAction[] NavActions;

	[Header("Target")]
	public Transform CurTarget;
	public Vector3 TargetDest;

	[Header("Ship Settings")]
	public Transform MySprite;
	private SpriteRenderer MySpriteRenderer;
	public CircleCollider2D ShootRange;
	public CircleCollider2D VisionRange;

	[Header("Repairer Settings")]

	public Transform RepairEffectPrefab;
	public int RepairAmount = 1;
	public float RepairCD = 1.0f;
	private float RepairCycle;

	// --

	public class Distcomp : Comparer<Collider2D>
	{
		public Transform transform;

		/// <summary>
		/// Sorts by squared distance from the assigned transform, nearest first, and puts nulls
		/// last. This keeps the unused slots of a partly filled overlap buffer behind the real
		/// hits.
		/// </summary>
		public override int Compare(Collider2D a, Collider2D b) 
		{
			if(a==null && b==null)
			{
				return 0;
			}
			if( a==null )
			{
				return 1;
			}
			if( b==null )
			{
				return -1;
			}
			Vector3 dist_a = transform.position - a.transform.position;
			float sqrdist_a = dist_a.sqrMagnitude;
			Vector3 dist_b = transform.position - b.transform.position;
			float sqrdist_b = dist_b.sqrMagnitude;
			return sqrdist_a.CompareTo(sqrdist_b);
		}
	}

	/// <summary>
	/// One comparer is reused for every sort, so its transform is set just before each call to
	/// Array.Sort.
	/// </summary>
	Distcomp s_distcompare = new Distcomp();

	// --

	private int ActionStep = 0;
	private float Angle;

	void Start()
	{
		// Each value is scaled by a factor in [1, TuningRandomness], so ships differ. For example,
		// MaxSpeed 5 with randomness 1.2 becomes a value between 5 and 6.
		MaxSpeed *= Random.Range(1.0f,TuningRandomness);
		Acceleration *= Random.Range(1.0f,TuningRandomness);
		Deceleration *= Random.Range(1.0f,TuningRandomness);
		if(Home!=null)
		{
			HomeHangerControl = Home.GetComponent<HangerControl>();
		}		
		MySpriteRenderer = GetComponentInChildren<SpriteRenderer>();
	}

	void OnEnable()
	{
		// Runs on every activation, including a pooled respawn, so a reused ship starts its action
		// list from rest with no target.
		NavActionIndex = 0;
        ActionStep = 0;
		CurSpeed = 0.0f;
		CurTarget = null;

		TargetDest = GetRandomTarget();
	}

	// Update is called once per frame
	void Update()
	{
		// NavActions must be non-empty. Standby has no case, so that action idles until something
		// else changes the index.
		switch(NavActions[NavActionIndex])
		{
			case NagivationAction.FindNewVector3:
				FindNewVector3();
                break;
			case NagivationAction.MoveToVector3:
				MoveToVector3( true );
                break;
			case NagivationAction.MoveToTransform:
				MoveToTransform();
                break;
			case NagivationAction.OrbitTarget:
				OrbitTarget( false );
                break;
			case NagivationAction.OrbitFacingTarget:
				OrbitTarget( true );
                break;
			case NagivationAction.FindNewTargetTransformLoop:
				FindNewTargetTransform();
                break;
			case NagivationAction.FaceTargetTransform:
				FaceTargetTransform();
                break;
			case NagivationAction.Dock:
				FlyToDock();
                break;
			case NagivationAction.FindNewTargetTransformOnce:
				FindNewTargetTransformOnce();
                break;
			case NagivationAction.FindThenRepairATarget:
				FindThenRepairATarget();
                break;			
		}

		if(Persist.Instance.CheatingScumBag)
		{
			if(Input.GetKeyUp(KeyCode.F))
			{
				CurTarget = null;
				Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				mousePos.z = -1;
				TargetDest = mousePos;
			}
		}

		// keep the sprite rotating only around z
		{
			var rotation = MySprite.rotation;
			rotation.x = 0;
			rotation.y = 0;
			MySprite.rotation = rotation;
		}
	}

	public Vector3 GetRandomTarget()
	{
		// A node equal to the current target is dropped, so the fallback random point is used
		// instead of re-picking the same spot.
		Transform nodetarget = Persist.Instance.GetRandomGameNode();
		if(nodetarget==CurTarget)
		{
			// rare
			nodetarget = null;
		}

		if(gameObject.layer==17)		
		{
			// friendlies
			if(nodetarget!=null)
			{
				// Scatters the point up to 7.5 units on each axis around the node, for example
				// node x 10 gives x in [2.5, 17.5).
				return new Vector3(nodetarget.position.x+(Random.value*15.0f)-7.5f, nodetarget.position.y+(Random.value*15.0f)-7.5f, -1.0f);			
			}
			else
			{
				// Fallback point with x in [-30, 30), y in [-15, 15) and z fixed at -1.
				return new Vector3(Random.value*60.0f-30.0f, Random.value*30.0f-15.0f, -1.0f);			
			}
		}
		else
		{
			// otherwise go by the node scheme
			if(nodetarget!=null)
			{
				return nodetarget.position;
			}
			else
			{
				return new Vector3(Random.value*60.0f-30.0f, Random.value*30.0f-15.0f, -1.0f);			
			}
		}
	}

	void FindNewTargetTransform()
	{
		// Scans vision range when ActionStep is 0. CurTarget keeps its old value when the scan
		// finds nothing.
		if(ActionStep==0)
		{
			CalcNearestTargetInVisionRange();
		}
		if(CurTarget!=null && CurTarget.gameObject.activeSelf)
		{
			IncActionIndex();
		}
		else
		{
			// With no live target the ship wanders: each time it comes within half the shoot
			// radius of TargetDest, it picks a new random point.
			if(MoveToVector3(false))
			{
				TargetDest = GetRandomTarget();
			}
		}
	}

	void FindNewTargetTransformOnce()
	{
		CalcNearestTargetInVisionRange();
		// Finding a target steps the index back, so the previous action in the list runs again
		// with the new target.
		if(CurTarget!=null && CurTarget.gameObject.activeSelf)
		{
			DecActionIndex();
		}
		else 
		{
			// With no target in sight, this falls back to the hangar's current target. Only when
			// that is missing too does it move on.
			if(Home != null)
			{
				// do we have a target from the hanger? Check what our hanger has
				CurTarget = Home.GetComponent<HangerControl>().CurTarget;
				if(CurTarget!=null && CurTarget.gameObject.activeSelf)
				{
					//great
					DecActionIndex();
				}
				else 
				{
					IncActionIndex();
				}
			}
			else
			{
				IncActionIndex();		
			}
		}
	}

	void FindThenRepairATarget()
	{
		// Step 0 picks a repair target, step 1 flies to it, and step 2 repairs it on a timer.
		// Finding no target ends the action.
		switch(ActionStep)
		{
			case 0:
			{
				if(GetNextRepairTarget())
				{
					ActionStep=1;
				}
				else
				{
					IncActionIndex();
				}
			}
			break;
			case 1:
			{
				if(MoveToVector3(false))
				{
					ActionStep=2;
					// Stopping on arrival makes the next flight accelerate from rest.
					CurSpeed = 0.0f;
				}
			}
			break;
			case 2:
			{
				// Repairing
				// tick timer; if timer is up, repair finally
				if(RepairCycle>0.0f)
				{
					RepairCycle-=Time.deltaTime;
				}
				// RepairCycle is 0 on first arrival, so the first repair lands at once and later
				// ones come every RepairCD seconds.
				if(RepairCycle<=0.0f)
				{
					RepairCycle = RepairCD;
					// try to apply a repair to the target
					if(CurTarget!=null && CurTarget.gameObject.activeSelf && CurTarget.GetComponent<HealthControl>()!=null)
					{
						// When RepairDamage returns true, the next frame looks for a new repair
						// target. The effect is still spawned for this final repair.
						if(CurTarget.GetComponent<HealthControl>().RepairDamage(RepairAmount))
						{
							ActionStep = 0;
						}
						// The pool is looked up by the prefab's name, so the pool tag must match
						// it. The effect is hidden again after one second.
						GameObject repairfx = Persist.Instance.objectPooler.SpawnFromPool(RepairEffectPrefab.name, Vec3Setz(transform.position, -1.15f), Quaternion.identity);
						Persist.Instance.objectPooler.Despawn( repairfx, 1.0f );
					}
					else
					{
						// target lost, look for another
						ActionStep = 0;
					}
				}				
			}
			break;
		}       
	}

	Vector3 Vec3Setz(Vector3 pos, float z)
	{
		pos.z = z;
		return pos;
	}

	bool GetNextRepairTarget()
	{
		// Needs HomeHangerControl, which Start sets only when Home has a HangerControl.
		Transform nexttarget = HomeHangerControl.GetRepairTarget();
		if(nexttarget!=null)
		{
			CurTarget = nexttarget;
			TargetDest = nexttarget.position;	

			// Shows the sprite again, which docking at a non-fighter dock had hidden.
			MySpriteRenderer.enabled = true;

			return true;
		}
		return false;
	}

	void IncActionIndex()
	{
		ActionStep = 0;

		// Wraps to the start, for example length 4 and index 3 gives 0.
		NavActionIndex++;
		if(NavActionIndex>=NavActions.Length)
		{
			NavActionIndex=0;
		}
	}

	void DecActionIndex()
	{
		ActionStep = 0;
		// Wraps to the end, for example index 0 with length 4 gives 3.
		NavActionIndex--;
		if(NavActionIndex<0)
		{
			NavActionIndex=NavActions.Length-1;
		}
	}

	void FindNewVector3()
	{
		// generate new random nav coord
		TargetDest = new Vector3(0.0f,0.0f,-1.0f);
		IncActionIndex();
	}

	bool MoveToVector3(bool IncActionWhenFound)
	{
		// Counts as arrived within half the shoot radius, for example radius 4 means within 2
		// units. Speed is not reset on arrival.
		if(Vector3.Distance(transform.position, TargetDest) > (ShootRange.radius/2.0f))
		{
			// fly towards target
			float step = CurSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, TargetDest, step);
	
			if(!Unidirectional)
			{
				// rotate to look at
				MySprite.up = Vector3.RotateTowards(MySprite.up, TargetDest - transform.position, TurnSpeed * Time.deltaTime * 2.0f, 0.0f);
			}

			Accelerate();

			return false;
		}
		else
		{
			if(IncActionWhenFound)
			{
				IncActionIndex();
			}
			return true;
		}
	}

	void MoveToTransform()
	{
		// The stop distance is re-rolled each frame as radius minus a value in [0, 1.5 × radius),
		// so it lies in (-0.5r, r]. A negative roll can't be met that frame, and the ship stops on
		// a later frame once a roll exceeds its distance.
		if(CurTarget!=null && CurTarget.gameObject.activeSelf)
		{
			// fly till fairly close. wait, slightly randomize the wait so nothing is perfect
			if(Vector3.Distance(transform.position, CurTarget.position) > (ShootRange.radius-Random.Range(0.0f,ShootRange.radius*1.5f)))
			{
				FlyToTransform();
				Accelerate();
			}
			else
			{
				// Stopping here means the following action starts from zero speed.
				CurSpeed = 0.0f;
				IncActionIndex();
			}
		}
		else
		{
			IncActionIndex();
		}
	}

	void FlyToDock()
	{
		if(Home!=null)
		{
			// A ship already hidden by a non-fighter dock skips docking and moves on.
			if(gameObject.activeSelf && MySpriteRenderer.enabled)
			{
				switch(ActionStep)
				{
				case 0:
					CurTarget = Home;
					ActionStep = 1;
				break;
				case 1:
					FlyToTransform();
					// Docking needs the ship within 0.2 units of Home.
					if(Vector3.Distance(transform.position, CurTarget.position) < 0.2)
					{
						// A fighter dock takes the ship out of play and restores its health; any
						// other kind leaves it active but hidden so the action list keeps running.
						if(HomeHangerControl.hangerType==HangerControl.HangerType.FighterDock)
						{
							gameObject.SetActive(false);
							gameObject.GetComponent<HealthControl>().RestoreHealthToMax(false);
						}
						else
						{
							// hide but don't inactivate, keep navigating
							MySpriteRenderer.enabled = false;
							gameObject.GetComponent<HealthControl>().RestoreHealthToMax(true);
						}
						CurTarget = null;
						CurSpeed = 0.0f;
						IncActionIndex();
					}
				break;
				}
			}
			else
			{
				IncActionIndex();
			}

		}
		else 
		{
			// do you have a singular hanger?
			if(HomeHangerControl!=null && HomeHangerControl.hangerType==HangerControl.HangerType.RepairDock)
			{
				// kill self
				if(GetComponent<HealthControl>().TakeDamage(9999,transform.position))
				{				
					// The action index is not advanced here, so while Home is missing this branch
					// runs again every frame.
					CurTarget = null;
				}
			}
			else 
			{
				IncActionIndex();
			}
		}
	}

	void FlyToTransform()
	{
		Accelerate();
		// fly towards target
		float step = CurSpeed * Time.deltaTime;
		// Requires CurTarget to be non-null, which every caller checks or sets first.
		transform.position = Vector3.MoveTowards(transform.position, CurTarget.position, step);

		if(!Unidirectional)
		{
			// rotate towards target
			MySprite.up = Vector3.RotateTowards(MySprite.up, CurTarget.position - transform.position, TurnSpeed * Time.deltaTime * 2.0f, 0.0f);
		}
	}

	void FaceTargetTransform()
	{
		if(!Unidirectional && CurTarget!=null && CurTarget.gameObject.activeSelf)
		{
			// Turns at twice the rate used while flying. The action only advances when the target
			// is gone or the ship is Unidirectional, so it holds until then.
			MySprite.up = Vector3.RotateTowards(MySprite.up, CurTarget.position - transform.position, TurnSpeed * Time.deltaTime * 2.0f * 2.0f, 0.0f);
		}
		else
		{
			IncActionIndex();
		}
	}

	void OrbitTarget(bool ShouldIFaceTarget)
	{
		if(CurTarget!=null && CurTarget.gameObject.activeSelf)
		{
			//target mode
			switch(ActionStep)
			{
				// Starts the orbit at the circle point in the ship's current direction from the
				// target. For example, a ship at target + (3, 0) gives atan2(0, 3) = 0, Angle =
				// π/2, and an offset of (1, 0) × radius.
				case 0:
				{
					// calc angle for orbit
					Angle = Mathf.Atan2(CurTarget.position.y - transform.position.y, transform.position.x - CurTarget.position.x);
					Angle += Mathf.PI * 0.5f;
					ActionStep++;
				}
				break;
				case 1:
				{
					// The angle grows by CurSpeed × 0.25 rad/s, for example 1 rad/s at speed 4. A
					// growing angle moves the offset clockwise, since π/2 gives (1, 0) and π gives
					// (0, -1).
					Angle += CurSpeed * 0.25f * Time.deltaTime;
					//calc the targetdest
					Vector3 orbitOffset = new Vector3(Mathf.Sin(Angle), Mathf.Cos(Angle), 0.0f)*ShootRange.radius;
					// move towards target
					float step = CurSpeed * Time.deltaTime;
					transform.position = Vector3.MoveTowards(transform.position, CurTarget.position + orbitOffset, step);
		
					if(!Unidirectional)
					{
						if(ShouldIFaceTarget)
						{
							// rotate towards target center
							float tolerance = ShootRange.radius - Vector3.Distance(transform.position, CurTarget.position);
							// Turns gradually while the ship is more than 0.01 off the orbit
							// radius, and snaps to face the target once it is on the circle.
							if(tolerance>0.01f || tolerance<-0.01f)
							{
								MySprite.up = Vector3.RotateTowards(MySprite.up, CurTarget.position - transform.position, TurnSpeed * Time.deltaTime * 2.0f * 2.0f, 0.0f);
							}
							else
							{
								MySprite.up = CurTarget.position - transform.position;
							}
						}
						else
						{
							// rotate towards target destination
							MySprite.up = (CurTarget.position + orbitOffset) - transform.position;
						}
					}

					Accelerate();
				}
				break;
			}

		}
		else
		{
			IncActionIndex();
		}
	}

	void Accelerate()
	{
		// Speed rises by Acceleration per second up to MaxSpeed, for example from 0 to 5 in 25 s
		// at 0.2. A speed already above MaxSpeed is left as it is.
		if(CurSpeed<=MaxSpeed)
		{
			CurSpeed = Mathf.Clamp(CurSpeed+(Acceleration*Time.deltaTime), 0, MaxSpeed);
		}
	}

	void Decelerate()
	{
		if(CurSpeed>0.0f)
		{
			CurSpeed = Mathf.Clamp(CurSpeed-(Deceleration*Time.deltaTime), 0, MaxSpeed);
		}
	}

	void CalcNearestTargetInVisionRange()
	{
		// At most 10 overlaps are collected per scan, and a fresh buffer is used each call.
		Collider2D[] results = new Collider2D[10];

		ContactFilter2D cons = new ContactFilter2D();
		cons.useLayerMask = true;
		// target node if friendly, target enemy if nodey
		cons.layerMask = LayerMask.GetMask(gameObject.layer==13 ? "Nodes" : "Enemy");

		int result = VisionRange.OverlapCollider(cons, results);
		// Sorting only pays off with two or more hits. After it, slot 0 holds the nearest hit.
		if(result>1)
		{
			s_distcompare.transform = transform;

			System.Array.Sort<Collider2D>(results, s_distcompare);
		}
		if(result>0)
		{
			CurTarget = results[0].transform;
		}
	}
}
