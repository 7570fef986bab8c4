// The engine's part for ARDanceSDK, with a game's calls: lays out a scene, adds the components (Awake,
// OnEnable), sends Start and Update, and feeds the SDK input read from a file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ARDanceSDK;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Bones whose local Euler angles RunDance prints every frame; each name must be one that
    /// LayOutModel creates, because the lookup's result is used directly.
    /// </summary>
    static readonly string[] ShownBones = { "Pelvis", "Spine1", "Neck", "RightArm", "RightForeArm", "LeftArm",
        "LeftForeArm", "RightUpLeg", "RightLeg", "LeftUpLeg", "LeftLeg" };

    public static int Main(string[] args)
    {
        // A mode needs at least one more argument; with fewer than two arguments, or an unknown
        // mode, the usage text is printed and 2 is returned.
        switch (args.Length > 1 ? args[0] : "")
        {
            case "dance": RunDance(args); return 0;
            case "cursor": RunCursor(args[1]); return 0;
            case "bounds": RunBounds(args[1], args.Length > 2 ? Number(args[2]) : 1); return 0;
        }
        Console.Error.WriteLine("usage: example dance FRAMES [--raw] [--yoyo] [--pelvis-offset] [--weight N] [--head DEG] [--body DEG]\n"
            + "       example cursor POSES\n       example bounds VERTICES [SCALE]");
        return 2;
    }

    /// <summary>
    /// A model root with MaintActivity over a T-posed skeleton in metres: the spine up +y, the legs
    /// down -y, right-side bones toward -x and left-side toward +x. Each bone's first child continues
    /// its limb, since updateInitialOrientations takes the rest direction from GetChild(0).
    /// </summary>
    static MaintActivity LayOutModel(Vector3 position)
    {
        GameObject root = new GameObject("Model");
        root.transform.position = position;
        // Hip sits 1 m above the root and Pelvis at Hip's origin, so the pelvis starts at the
        // root's position plus (0, 1, 0); Spine1 is added before the legs so that it is Pelvis's
        // first child.
        Transform pelvis = Bone("Pelvis", Bone("Hip", root.transform, 0, 1, 0), 0, 0, 0);
        Transform spine = Bone("Spine1", pelvis, 0, 0.25f, 0);
        Bone("Head", Bone("Neck", spine, 0, 0.25f, 0), 0, 0.15f, 0);
        // side -1 builds the right limbs toward -x and +1 the left toward +x; with the root at the
        // origin the right arm, forearm and hand sit at x -0.2, -0.5 and -0.75, all at y 1.45, and
        // the right hip, knee and foot sit at x -0.1 with y 1, 0.55 and 0.1.
        foreach (float side in new[] { -1f, 1f })
        {
            string s = side < 0 ? "Right" : "Left";
            // The innermost Bone call runs first, so each chain is built from the body outward,
            // and Neck, added on the line above, stays Spine1's first child.
            Bone(s + "Hand", Bone(s + "ForeArm", Bone(s + "Arm", spine, 0.2f * side, 0.2f, 0), 0.3f * side, 0, 0), 0.25f * side, 0, 0);
            Bone(s + "Foot", Bone(s + "Leg", Bone(s + "UpLeg", pelvis, 0.1f * side, 0, 0), 0, -0.45f, 0), 0, -0.45f, 0);
        }
        return root.AddComponent<MaintActivity>();
    }

    static Transform Bone(string name, Transform parent, float x, float y, float z)
    {
        Transform bone = new GameObject(name).transform;
        // With worldPositionStays false, the offsets set below are read in the parent's space.
        bone.SetParent(parent, false);
        bone.localPosition = new Vector3(x, y, z);
        return bone;
    }

    /// <summary>Lays out the dance scene and starts it in the SDK's own order.</summary>
    public static MaintActivity StartDance(ModelType modelType, float headAngle, float pelvisAngle, Vector3 position = default)
    {
        GameObject manager = new GameObject("AnimationMgr");
        manager.AddComponent<AnimationMgr>();
        MaintActivity model = LayOutModel(position);
        // AddComponent has already run Awake and OnEnable; Start goes to the manager before the
        // model, and then registration, the model type, the head and body angles and
        // InitBoneEntryStart follow in that order.
        manager.SendMessage("Start");
        model.gameObject.SendMessage("Start");
        AnimationMgr.Instance.GetMaintActivitys(new[] { model });
        AnimationMgr.Instance.SetModeType(model, modelType);
        AnimationMgr.Instance.CorrectRotationOfHeadAndBody(model, headAngle, pelvisAngle);
        AnimationMgr.Instance.InitBoneEntryStart(model);
        return model;
    }

    static void RunDance(string[] args)
    {
        // The value is the argument right after the flag's name, or otherwise when the flag is
        // absent.
        string Flag(string name, string otherwise) => Array.IndexOf(args, name) is int i && i >= 0 ? args[i + 1] : otherwise;
        MaintActivity model = StartDance(args.Contains("--yoyo") ? ModelType.yoyoModel : ModelType.OldModel,
            Number(Flag("--head", "-10")), Number(Flag("--body", "0")));
        AnimationMgr mgr = AnimationMgr.Instance;
        mgr.IsEvalPelvisPosition = args.Contains("--pelvis-offset");
        if (args.Contains("--weight"))
            mgr.SetWeightIndexOpen(int.Parse(Flag("--weight", null)));
        int frame = 0;
        // Each row holds 15 joints as x, y, z and a flag, so it needs at least 60 numbers; a
        // nonzero flag marks the joint valid, so 0 1.65 2 1 gives a valid joint at (0, 1.65, 2).
        foreach (float[] n in Rows(args[1]))
        {
            List<Vector3> joints = new List<Vector3>();
            List<bool> valid = new List<bool>();
            for (int i = 0; i < 60; i += 4)
            {
                joints.Add(new Vector3(n[i], n[i + 1], n[i + 2]));
                valid.Add(n[i + 3] != 0);
            }
            // Smoothing stays on unless --raw is given.
            mgr.HaveDate(joints, valid, !args.Contains("--raw"));
            List<Vector3> data = mgr.GetBoneData();
            Console.WriteLine("frame " + ++frame);
            // A null result from GetBoneData is printed as none.
            Console.WriteLine("  joints " + (data == null ? "none" : string.Join(" ", data)));
            Console.WriteLine("  pelvis at " + model.SearchInDescendent(model.transform, "Pelvis").position);
            foreach (string bone in ShownBones)
                Console.WriteLine("  " + bone + " " + model.SearchInDescendent(model.transform, bone).localRotation.eulerAngles);
        }
    }

    /// <summary>Camera.main, and a cursor whose right and wrong cursors are children, the right one animated.</summary>
    public static ARCursorController LayOutCursor()
    {
        // Created first so that Camera.main exists when Start is sent to the cursor.
        new GameObject("Camera").AddComponent<Camera>();
        GameObject cursorObject = new GameObject("Cursor");
        Transform right = Bone("RightCursor", cursorObject.transform, 0, 0, 0);
        Transform wrong = Bone("WrongCursor", cursorObject.transform, 0, 0, 0);
        // The references are set after AddComponent, so Awake and OnEnable run before they are
        // assigned; Start, which is sent afterwards, sees them.
        ARCursorController cursor = cursorObject.AddComponent<ARCursorController>();
        cursor.rightCus = right;
        cursor.wrongCus = wrong;
        cursor.rightAnim = right.gameObject.AddComponent<Animator>();
        cursorObject.SendMessage("Start");
        return cursor;
    }

    static void RunCursor(string path)
    {
        ARCursorController cursor = LayOutCursor();
        ARCursorController.onAnimComplete = (Pose pose, ref bool complete) =>
        {
            complete = true;
            Console.WriteLine("placed at " + pose.position);
        };
        int frame = 0;
        foreach (float[] n in Rows(path))
        {
            // A zero first number means no plane, and the pose is then left as it was; otherwise
            // the pose comes from the next three numbers.
            cursor.detectPlane = n[0] != 0;
            if (cursor.detectPlane)
                cursor.pose = new Pose { position = new Vector3(n[1], n[2], n[3]), rotation = Quaternion.identity };
            cursor.gameObject.SendMessage("Update");
            // An animator that has played nothing is printed as -.
            Console.WriteLine("frame " + ++frame + " " + Shown(cursor) + " " + (cursor.rightAnim.lastPlayed ?? "-"));
        }
    }

    /// <summary>Which cursor shows: right, wrong or none.</summary>
    public static string Shown(ARCursorController cursor) =>
        cursor.rightCus.gameObject.activeSelf ? "right" : cursor.wrongCus.gameObject.activeSelf ? "wrong" : "none";

    /// <summary>A root scaled by scale, holding a skinned body with its BoundingBox, and the cube that the box fits.</summary>
    public static BoundingBox LayOutBounds(float scale, Vector3[] vertices)
    {
        Transform root = new GameObject("Root").transform;
        root.localScale = new Vector3(scale, scale, scale);
        // The cube is Body's sibling under the scaled root; BoundingBox divides the fitted size
        // and centre by that root's x scale.
        GameObject body = Bone("Body", root, 0, 0, 0).gameObject;
        SkinnedMeshRenderer skin = body.AddComponent<SkinnedMeshRenderer>();
        skin.sharedMesh = new Mesh { vertices = vertices };
        // BoundingBox requires a Rigidbody, so one is added to the body first.
        body.AddComponent<Rigidbody>();
        BoundingBox box = body.AddComponent<BoundingBox>();
        box.skin = skin;
        box.cube = Bone("Cube", root, 0, 0, 0).gameObject;
        // Start does nothing for the box; the fit happens on the first Update.
        body.SendMessage("Start");
        return box;
    }

    static void RunBounds(string path, float scale)
    {
        BoundingBox box = LayOutBounds(scale, Rows(path).Select(n => new Vector3(n[0], n[1], n[2])).ToArray());
        box.gameObject.SendMessage("Update");
        Console.WriteLine("cube localScale " + box.cube.transform.localScale + " localPosition " + box.cube.transform.localPosition);
    }

    /// <summary>
    /// Reads the file lazily, skips blank lines, splits on any whitespace and parses each token
    /// with Number.
    /// </summary>
    static IEnumerable<float[]> Rows(string path) =>
        File.ReadLines(path).Where(line => line.Trim().Length > 0)
            .Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(Number).ToArray());

    /// <summary>
    /// Invariant culture keeps the decimal point a dot in any locale; text that is not a number
    /// throws.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
