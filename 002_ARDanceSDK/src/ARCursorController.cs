/*
 * Shows a placement cursor over an AR plane and calls a callback once that cursor has held still
 * long enough. Another component writes detectPlane and pose; each Update shows the right or wrong
 * cursor from them and times how long the pose stays within OFFSET of the previous frame's
 * position. When that time passes animLength, onAnimComplete receives the pose and may set
 * complete through its ref argument. That clears the static open flag, which hides both cursors
 * until OnEnable sets it again.
 */
using UnityEngine;


public class ARCursorController:MonoBehaviour
{
    public static ARCursorController instance;
    public Transform rightCus;
    public Transform wrongCus;
    public Animator rightAnim;

    private Transform camTF;
    private Vector2 center;
    private Vector3 lastPosition;

    [HideInInspector]
    public bool detectPlane;
    private bool stop;
    private bool complete;
    [HideInInspector]
    public Pose pose;

    private float count;

    [SerializeField]
    private float animLength = 2f;

    public delegate void OnAnimComplete(Pose pose,ref bool complete);

    public static bool open = true;
    public static bool useAnim = false;

    public static OnAnimComplete onAnimComplete;

    private  const float OFFSET = 0.005f;

    void Awake(){
        instance = this;
    }

	void Start(){
        camTF = Camera.main.transform;
        center = new Vector2(Screen.width,Screen.height)/2f;
        lastPosition = camTF.position;
        rightCus.gameObject.SetActive(false);
        wrongCus.gameObject.SetActive(false);
    }

    void OnEnable(){
        open = true;
    }
	
    void Update()
    {
        if(!open) {
            count = 0;
            complete = false;
            rightCus.gameObject.SetActive(false);
            wrongCus.gameObject.SetActive(false);
            return;
           }
        if(detectPlane){
            wrongCus.gameObject.SetActive(false);
            rightCus.gameObject.SetActive(true);
            rightCus.rotation = pose.rotation;
            // Stillness is judged frame to frame against lastPosition. Any drift under 0.005 units
            // per frame keeps the timer running, so a slow steady drift still counts as holding
            // still.
            if(Vector3.Distance(pose.position,lastPosition)<OFFSET){
                rightAnim.Play("right");
                count+=Time.deltaTime;
                // The timer resets here only when a callback is registered; without one, count
                // keeps growing while the cursor stays still.
                if(count>animLength&&!complete){
                    if(onAnimComplete!=null){
                        onAnimComplete(pose,ref complete);
                        count = 0;
                        rightCus.gameObject.SetActive(false);
                    }
                }
            }else{
                count = 0;
                complete = false;
                rightAnim.Play("null");
            }
            lastPosition = pose.position;
        }else{
            count = 0;
            complete = false;
            wrongCus.gameObject.SetActive(true);
            rightCus.gameObject.SetActive(false);
        }
        if(complete) {
            open = false;
        }
    }
}
