/*
 * Moves a particle effect from its start position toward a randomly offset target and reports hits
 * through callbacks. Start picks a random x scale and target offset, can hold the particles for a
 * delay, and sets the callback frame from the time-scale multiplier. Each Update places the effect
 * by moveRate, fires callbacks once at callbackFrame, and on particle death fires any not yet
 * fired and destroys the object.
 */
using UnityEngine;

public class PtclMoveTarget : MonoBehaviour
{
    ParticleSystem ps;
    Vector3 startPos;

    Animator anim;
    public float moveRate;
    public float moveDx;
    public int AttackPoint;

    public int callbackFrame;//0で制御しない
    public bool isNotMove;

    int activeFrame;

    public float delay;

    [HideInInspector][SerializeField]
    public int callBackParam;
    [HideInInspector][SerializeField]
    public callbackHit callBack;    

    private float r_rate = 1.0f;

    public float random_circle = 1.0f;
    public float random_min = 0.8f;
    public float random_max = 1.2f;

    public int AttackPointSub;

    [HideInInspector][SerializeField]
    public callbackHit callBackSub;

    public Vector3 TargetPos = new Vector3(0.0f, 0.0f, 0.0f);

    private System.Action finishCallback = null;
    public System.Action FinishCallback
    {
        get { return finishCallback; }
        set { finishCallback = value; }
    }

    // Use this for initialization
    void Start()
    {
        ps = this.gameObject.GetComponent<ParticleSystem>();
        startPos = this.transform.position;
        // z is taken from the target, so the lerp moves only in x and y.
        startPos.z = TargetPos.z;

        // Scales moveDx per instance, e.g. moveDx 2 with r_rate 1.1 shifts x by 2.2.
        r_rate = Random.Range( random_min, random_max );

        Vector2 circle = Random.insideUnitCircle * random_circle;
        Vector3 ofs = new Vector3(circle.x, circle.y, 0.0f);

        TargetPos += ofs;

        activeFrame = 0;

		if(delay > 0)
		{
			ps.Stop();

			anim = GetComponent<Animator> ();
			if(null != anim)
			{
				anim.SetBool("Stop", true);
			}
		}

		// Overrides any inspector value with 30 frames scaled by the multiplier, e.g. 2.0 gives
		// 60; a result of 0 disables the frame callback.
		callbackFrame = (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime ());
    }

    // Update is called once per frame
    void Update()
    {
		// The delay counts down only while the particles are stopped; until it expires, the rest
		// of Update is skipped.
		if(delay>0 && ps.isStopped)
		{
			delay -= Time.deltaTime;
			if(delay <= 0)
			{
				delay = 0;
				ps.Play();

				if(null != anim)
				{
					anim.SetBool("Stop", false);
				}
			}
			else
			{
				return;
			}
		}

        if (isNotMove == false)
        {
            // moveRate is never changed here. A clamped 0.5 places the effect halfway to the
            // target before the x shift.
            float rate = Mathf.Clamp(moveRate, 0.0f, 1.0f);
            Vector3 pos = Vector3.Lerp(startPos, TargetPos, rate);
            pos.x = pos.x + (moveDx * r_rate);
            ps.transform.position = pos;
        }

        if (ps && (ps.IsAlive(true) == false))
        {
            if (callBack != null)
            {
                callBack(ps.transform.position, AttackPoint, callBackParam);
            }
            if (callBackSub != null)
            {
                callBackSub(ps.transform.position, AttackPointSub, callBackParam);
            }           
             Destroy(this.gameObject);
        }

        if(callbackFrame != 0)
        {
            activeFrame++;

            // Fires on one exact frame count. Callbacks are cleared afterwards so the death branch
            // does not repeat them; FinishCallback is called only here.
            if (activeFrame == callbackFrame)
            {
                if (callBack != null)
                {
                    callBack(ps.transform.position, AttackPoint, (int)callBackParam);
                    callBack = null;
                }
                if (callBackSub != null)
                {
                    callBackSub(ps.transform.position, AttackPointSub, (int)callBackParam);
                    callBackSub = null;
                }
                if( FinishCallback != null )
                {
                    FinishCallback();
                    FinishCallback = null;
                }
            }
        }
    }
    [HideInInspector][SerializeField]
    public bool dmg = true;    

    [HideInInspector][SerializeField]
    public delegate void callbackHit(Vector3 pos, int point, int param);
}
