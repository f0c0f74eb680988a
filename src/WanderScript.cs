/*
 * Wanders a Spine-animated object between random points inside a rectangle and idles in between.
 * Start begins a walk; while moving, Update eases the object toward its target and slows the
 * animation as it nears; once idle, it counts down a random time and then chooses idling, an extra
 * animation or another walk. SetStopWander pauses all of this, and the gizmo draws the rectangle
 * in the editor.
 */
using UnityEngine;

[AddComponentMenu("obrivel/WanderScript")]
public class WanderScript : MonoBehaviour {
	
	public string WalkAnimName = "Walk";
	public string IdleAnimName = "Idle";
	
	
	public string RandomPlayAnim1Name  = "Sit";
	public string RandomPlayAnim2Name = "Charge";
	
	public bool RandomPlayAnim1IsLoop = false;
	public bool RandomPlayAnim2IsLoop = true;
	
	public bool RanmdomPlayAnim = false;
	
	/// <summary>
	/// -1 until the first choice; afterwards 0 is idle, 1 an extra animation and 2 a walk.
	/// </summary>
	private int BehaviourState = -1;

	
	public Vector3 Scale = Vector3.one;
	public bool InverstRot = true;
	
	public float speed = 1.5f;
	public float idletimeMax = 5.0f;
    public float idletimeMin = 2.0f;
    /// <summary>
    /// Seconds left in the current idle period, refilled from the idletimeMin..idletimeMax range.
    /// </summary>
    private float idleTimeStamp = 0.1f;

    public bool IsNeedRandomX = true;
    public float WanderRangeX_Max = 4.5f;
    public float WanderRangeX_Min = -3f;
    public bool IsNeedRandomY = false;
    public float WanderRangeY_Max = -1.5f;
    public float WanderRangeY_Min = -3.0f;

    public float StopGap = 0.2f;
	
	private SkeletonAnimation SKAnim;
	
	private Vector3 newPosition;
	private bool isMoving;

    void Awake()
    {
        idleTimeStamp = Random.Range(idletimeMin, idletimeMax);
        StartPos = transform.position;
    }
	
	void Start()
	{
		SKAnim = GetComponent<SkeletonAnimation>();
		
		TakeAWalk();
	}
	
	void RandomNewPosition()
	{
        float newPos_x = this.transform.position.x;
        if (IsNeedRandomX)
            newPos_x = Random.Range(WanderRangeX_Min, WanderRangeX_Max);
        
        float newPos_y = this.transform.position.y;
        if (IsNeedRandomY)
            newPos_y = Random.Range(WanderRangeY_Min, WanderRangeY_Max);
        
        // Only axes whose IsNeedRandom flag is set get a new value, the other keeps its current
        // one; the target is built as a Vector2, so its z is 0.
        this.newPosition = new Vector2(newPos_x, newPos_y);

        Vector3 _NewScale = Scale;
        _NewScale.x *= -1;
        // The sign of the x scale sets facing: moving right uses Scale when InverstRot is set and
        // the flipped scale otherwise, and moving left uses the reverse.
        this.transform.localScale = (newPosition.x > this.transform.position.x)?(InverstRot)?Scale:_NewScale:(InverstRot)?_NewScale:Scale;
	}
	
	void Update() {
        if (StopWander)
            return;
        
        if (isMoving)
		{
            // Arrival is judged on x and y only, within StopGap of the target.
            if (Vector2.Distance((Vector2)this.transform.position, (Vector2)newPosition) < StopGap)
			{
				isMoving = false;

				if (SKAnim != null)
				{
					SKAnim.PlayAnim(IdleAnimName);
					SKAnim.timeScale = 1;

				}

				return;
			}

            // SmoothStep eases t, so each frame covers only a small share of the gap, e.g. speed
            // 1.5 at 60 fps gives t = 0.025 and moves about 0.18 % of the distance; steps shrink
            // as the target nears, and StopGap ends the approach.
            float _movespeed = Time.deltaTime * speed;
            this.transform.position = new Vector3(
                Mathf.SmoothStep(this.transform.position.x, newPosition.x, _movespeed), 
                Mathf.SmoothStep(this.transform.position.y, newPosition.y, _movespeed),
                this.transform.position.z);
            
            // Within 1 unit of the target the animation runs at half speed, and within 0.5 units
            // at 0.3.
            if (Vector2.Distance((Vector2)this.transform.position, (Vector2)newPosition) < 1.0f)
            {
				SKAnim.timeScale = 0.5f;

			}
			
			if( Vector2.Distance((Vector2)this.transform.position,(Vector2)newPosition) < 0.5f)
			{
				SKAnim.timeScale = 0.3f;

			}
		}
		else
		{
			if (SKAnim == null)
			{
                SKAnim = GetComponent<SkeletonAnimation>();
			}

			idleTimeStamp -= Time.deltaTime;

			if (idleTimeStamp <= 0.0f)
			{
				// A fresh idle time is drawn before the choice, so each behaviour is followed by a
				// new countdown once the object is idle again.
				idleTimeStamp = Random.Range(idletimeMin, idletimeMax);

				if (RanmdomPlayAnim)
				{
					// Integer Random.Range leaves out the max, so states 0, 1 and 2 are possible;
					// without RanmdomPlayAnim only idle or walk is chosen, each half the time.
					BehaviourState = Random.Range(0,3);
				}
				else
				{
					if (Random.Range(0, 2) == 0)
					{
						BehaviourState = 0;
					}
					else
					{
						BehaviourState = 2;
					}
				}

				// Cleared so that state 1 can start one extra animation in this idle period.
				playrandomaniming = false;

				switch(BehaviourState)
				{

				case 0: // idle

                    SKAnim.PlayAnim(IdleAnimName); // idle anim

					break;

				// State 1 first returns to idle if an extra animation is still playing; the extra
				// animation itself starts further down, once less than 3.5 s of idle time remain.
				case 1: // random play select anmi 1||2

					if (SKAnim != null)
					{
						if (SKAnim.AnimationName != null)
						{
							if (SKAnim.AnimationName.Equals(RandomPlayAnim1Name) || SKAnim.AnimationName.Equals(RandomPlayAnim2Name))
                                SKAnim.PlayAnim(IdleAnimName);
						}
					}
					break;

				case 2: // walk

					TakeAWalk();
					break;
				}

				return;
			}


			if (BehaviourState == 1 &&  playrandomaniming == false)
			{

				// Runs every frame until an animation starts: a coin flip picks animation 1 or 2,
				// and if the picked one is already playing nothing starts and the flag stays
				// false.
				if (idleTimeStamp < 3.5f && SKAnim != null)
				{
					if (Random.Range(0, 2) == 0)
					{
						if (SKAnim.AnimationName != null)
						{
							if (SKAnim.AnimationName.Equals(RandomPlayAnim1Name) == false)
							{
                                SKAnim.PlayAnim(RandomPlayAnim1Name, 1f, RandomPlayAnim1IsLoop);
								playrandomaniming = true;
							}
						}
					}
					else
					{
						if (SKAnim.AnimationName != null)
						{
							if (SKAnim.AnimationName.Equals(RandomPlayAnim2Name) == false)
							{
                                SKAnim.PlayAnim(RandomPlayAnim2Name, 1f, RandomPlayAnim2IsLoop);
								playrandomaniming = true;
							}
						}
					}

				}
			}




		}
	}

    private bool StopWander;

    public void SetStopWander(bool _stopwander)
    {
        // Acts only on a change; stopping also ends any walk and switches to the idle animation,
        // and resuming lets Update carry on with its idle countdown.
        if (this.StopWander != _stopwander)
        {
            if (_stopwander)
            {
                this.isMoving = false;

                if (this.SKAnim != null && this.SKAnim.AnimationName != null)
                {
                    if (!this.SKAnim.AnimationName.Equals(this.IdleAnimName))
                    {
                        this.SKAnim.PlayAnim(this.IdleAnimName);
                    }
                }
            }

            this.StopWander = _stopwander;
        }
    }
	
	void TakeAWalk()
	{

		isMoving = true;
		RandomNewPosition();
		
		if (SKAnim != null)
		{
            SKAnim.PlayAnim(WalkAnimName);
		}
	}
	
	bool playrandomaniming = false;
	/// <summary>
	/// Position recorded in Awake.
	/// </summary>
	public Vector3 StartPos;
	
	void OnDrawGizmosSelected()
	{
		Transform t = this.transform;
        // The rectangle is drawn from the range fields even for an axis that is not randomised.
        Vector3 bottomLeft = new Vector3(WanderRangeX_Min, WanderRangeY_Min, t.position.z);
        Vector3 topLeft = new Vector3(WanderRangeX_Min, WanderRangeY_Max, t.position.z);
        Vector3 topRight = new Vector3(WanderRangeX_Max, WanderRangeY_Max, t.position.z);
        Vector3 bottomRight = new Vector3(WanderRangeX_Max, WanderRangeY_Min, t.position.z);
		
		Gizmos.color = Color.cyan;
		
		Gizmos.DrawLine(bottomLeft, topLeft);
		Gizmos.DrawLine(topLeft, topRight);
		Gizmos.DrawLine(topRight, bottomRight);
		Gizmos.DrawLine(bottomRight, bottomLeft);
		
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(t.position, 0.2f);
		
	}
}
