using UnityEngine;


/// <summary>
/// Shows a placement cursor at the screen centre: the right cursor while a plane is detected, the
/// wrong cursor otherwise. Holding the pose still for longer than animLength fires onAnimComplete
/// once.
/// </summary>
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

    /// <summary>
    /// The handler sets complete to true through the ref parameter to accept the placement; leaving
    /// it false lets the hold timer start again.
    /// </summary>
    public delegate void OnAnimComplete(Pose pose,ref bool complete);

    /// <summary>
    /// Static, so setting it false from anywhere hides both cursors and resets the hold timer;
    /// OnEnable sets it back to true.
    /// </summary>
    public static bool open = true;
    public static bool useAnim = false;

    public static OnAnimComplete onAnimComplete;

    /// <summary>
    /// Movement threshold in metres per frame; the pose counts as held still only while it moves
    /// less than this between consecutive updates.
    /// </summary>
    private  const float OFFSET = 0.005f;

    void Awake(){
        instance = this;
    }

	void Start(){
        camTF = Camera.main.transform;
        // Computed once in Start, so a later change of screen size or orientation does not update
        // it.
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
        // While closed, the timer and completion flag are cleared so a reopen always needs a full
        // new hold.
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
            // Compares against the previous frame's pose, so slow drift below OFFSET per frame
            // still counts as holding still.
            if(Vector3.Distance(pose.position,lastPosition)<OFFSET){
                rightAnim.Play("right");
                count+=Time.deltaTime;
                // With animLength 2 and 60 fps, the callback fires after about 120 still frames.
                if(count>animLength&&!complete){
                    // With no subscriber the count keeps growing and the cursor stays visible
                    // until the pose moves.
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
        // An accepted placement closes the cursor, so on the next frame the closed branch hides
        // everything and resets complete.
        if(complete) {
            open = false;
        }
    }
}

/// <summary>
/// Fits the cube to the skinned mesh's current pose every frame.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class BoundingBox : MonoBehaviour
{
    private Bounds m_InitBound;

    /// <summary>
    /// Returns the axis-aligned box of the points. On an empty array the min and max keep their
    /// start values, so the box is not meaningful. bDoYOffset is not read.
    /// </summary>
    public Bounds RecalculateBounds(ref Vector3[] avPos, bool bDoYOffset)
    {
        // 获取点中各个方向的最小最大值
        float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue,
             minZ = float.MaxValue, maxZ = float.MinValue;
        for (int i = 0; i < avPos.Length; ++i)
        {
            float x = avPos[i].x; float y = avPos[i].y; float z = avPos[i].z;
            if (minX > x)
                minX = x;
            if (maxX < x)
                maxX = x;
            if (minY > y)
                minY = y;
            if (maxY < y)
                maxY = y;
            if (minZ > z)
                minZ = z;
            if (maxZ < z)
                maxZ = z;
        }

        m_InitBound.SetMinMax(new Vector3(minX, minY, minZ), new Vector3(maxX, maxY, maxZ));
        return m_InitBound;
    }

	// Update is called once per frame
	void Update () {
        AddCollider();
	}
    void Start()
    {
      
    }

    /// <summary>
    /// A temporary mesh is baked each frame and destroyed at the end so that per-frame baking does
    /// not pile up meshes.
    /// </summary>
    private void AddCollider()
    {
        Mesh mesh = new Mesh();
        skin.BakeMesh(mesh);

        var vecs = mesh.vertices;
        var bounds = RecalculateBounds(ref vecs, false);
        var extentX = bounds.extents.x;
        var extentY = bounds.extents.y;
        var extentZ = bounds.extents.z;
        Vector3 size = new Vector3(extentX * 2, extentY * 2, extentZ * 2);

        // Divides by the root's x scale alone, which assumes the root is scaled uniformly; for
        // example, extents 0.5 under a root scale of 2 give a cube scale of 0.5.
        cube.transform.localScale = size / this.transform.root.localScale.x;
        cube.transform.localPosition = bounds.center / this.transform.root.localScale.x;

        GameObject.DestroyImmediate(mesh);
    }

    public GameObject cube;
    public SkinnedMeshRenderer skin;
}
