using UnityEngine;

/// <summary>
/// Missile that homes on CurTarget while that target is active. Otherwise it flies straight along
/// its local up and keeps accelerating.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float MaxSpeed = 5f;
    public float CurSpeed = 1f;
    public float Acceleration = 0.2f;
    public int MissileDamage = 5;

    public bool Unidirectional;
    public Transform CurTarget;
    Vector3 TargetDest;

    public CircleCollider2D ImpactRange;
    private HealthControl healthcontrol;

    void Start()
    {
      healthcontrol = GetComponent<HealthControl>();
    }

    // Update is called once per frame
    void Update()
    {
      // homing missile

      if (CurTarget != null && CurTarget.gameObject.activeSelf) {
        TargetDest = CurTarget.position;
        MoveToTransform();
      } else {
        transform.Translate(Vector3.up * CurSpeed * Time.deltaTime);
        Accelerate();
      }

    }

    void MoveToTransform ()
    {
        Vector3 destination = (CurTarget != null) ? CurTarget.position : TargetDest; // If our target is not null, then aim for it. Otherwise, use the last known destination.
        float distance = Vector3.Distance(transform.position, destination); //calculate the distance between our position and the destination

        // Inside ImpactRange.radius the missile stops moving and hits both the target and itself
        // each frame. This repeats until its own TakeDamage returns true, which clears CurTarget
        // so Update switches to straight flight.
        if (distance > ImpactRange.radius) //if the distance is greater than the impact range, then keep following the target
        {
            float step = CurSpeed * Time.deltaTime; //this creates a step for how far to move on this timeframe

            transform.position = Vector3.MoveTowards(transform.position, destination, step);
            if (!Unidirectional)
            {
              transform.up = destination - transform.position; // faces the up of the prefab towards the direction to move
            }

            Accelerate();
        }
        else
        {
            if (CurTarget != null && CurTarget.gameObject.activeSelf)
              CurTarget.GetComponent<HealthControl>().TakeDamage(MissileDamage, transform.position);
            if (healthcontrol.TakeDamage(10, transform.position))
              CurTarget = null;
        }
    }

    public void SetTarget(Transform NewTarget)
    {
      CurTarget = NewTarget;
    }

    void Accelerate()
    {
      // Speed rises by Acceleration per second, capped at MaxSpeed. With the defaults, 1 plus 0.2
      // per second reaches 5 after 20 seconds.
      if (CurSpeed <= MaxSpeed) {
        CurSpeed = Mathf.Clamp(CurSpeed + Acceleration * Time.deltaTime,0,MaxSpeed);
      }
    }

    private void OnDestroy()
    {
    }
}
