/*
 * Drives the SDK through Program.StartDance with synthetic 15-joint frames, then checks bone
 * transforms or AnimationMgr's joint data. Frame builds a T-pose, optionally shifted or with the
 * right arm raised, and Feed repeats it through HaveDate with every joint valid. Signed and
 * Degrees turn rotations and directions into angles that can be compared.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ARDanceSDK;
using UnityEngine;
using Xunit;

// LineDataControl, AnimationMgr.Instance, ARCursorController and the native filter keep static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DanceTests
{
    // The example's T-pose in BoneName order, moved to x + 1 and z = 2 so that no coordinate is 0.
    static readonly float[,] TPose = { { 0, 1.65f }, { 0, 1.5f }, { -0.2f, 1.45f }, { -0.5f, 1.45f }, { -0.75f, 1.45f },
        { 0.2f, 1.45f }, { 0.5f, 1.45f }, { 0.75f, 1.45f }, { -0.1f, 1 }, { -0.1f, 0.55f }, { -0.1f, 0.1f },
        { 0.1f, 1 }, { 0.1f, 0.55f }, { 0.1f, 0.1f }, { 0, 1 } };

    /// <summary>
    /// Joint i is TPose row i at x + 1 + dx and z 2 + dz; row 14, (0, 1), is the body centre that
    /// the pelvis is checked against. armUp puts joints 3 and 4 straight above joint 2, at y 1.75
    /// and 2.0.
    /// </summary>
    static List<Vector3> Frame(float dx = 0, float dz = 0, bool armUp = false)
    {
        List<Vector3> joints = Enumerable.Range(0, 15).Select(i => new Vector3(TPose[i, 0] + 1 + dx, TPose[i, 1], 2 + dz)).ToList();
        if (armUp)
        {
            joints[3] = joints[2] + new Vector3(0, 0.3f, 0);
            joints[4] = joints[2] + new Vector3(0, 0.55f, 0);
        }
        return joints;
    }

    /// <summary>
    /// Each call passes a fresh copy, so the shared frame stays as built whatever HaveDate does to
    /// its argument.
    /// </summary>
    static void Feed(List<Vector3> frame, int times, bool smoothing = true)
    {
        for (int i = 0; i < times; i++)
            AnimationMgr.Instance.HaveDate(new List<Vector3>(frame), Enumerable.Repeat(true, 15).ToList(), smoothing);
    }

    static Transform Bone(MaintActivity model, string name) => model.SearchInDescendent(model.transform, name);

    /// <summary>
    /// Maps [0, 360) to (-180, 180], so 350 becomes -10.
    /// </summary>
    static float Signed(float degrees) => degrees > 180 ? degrees - 360 : degrees;

    /// <summary>
    /// The clamp keeps rounding just past ±1 out of Acos's domain.
    /// </summary>
    static float Degrees(Vector3 a, Vector3 b) => Mathf.Acos(Mathf.Clamp(Vector3.Dot(a.normalized, b.normalized), -1, 1)) * Mathf.Rad2Deg;

    [Fact]
    public void SmoothingReturnsTheNewestFrameUntilFiveAreHeldThenTheFivePointValueOfTheLastFive()
    {
        // The shared history starts empty here, and is left empty for the 15-joint frames of the other tests.
        var history = (System.Collections.IList)typeof(LineDataControl).GetField("vector3List", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        history.Clear();
        List<Vector3> At(float x) => new List<Vector3> { new Vector3(x, 2 * x, -x) };
        // While fewer than five frames are held, the input comes back unchanged.
        for (int i = 1; i <= 4; i++)
            Assert.Equal(At(i * i), LineDataControl.LineSmoothControl(At(i * i)));
        // (3 x4 + 2 x3 + x2 - x0) / 5 over the held frames, oldest first: x 1, 4, 9, 16, 25, then 4 to 36.
        Assert.Equal(At(23), LineDataControl.LineSmoothControl(At(25)));
        Assert.Equal(At(34), LineDataControl.LineSmoothControl(At(36)));
        history.Clear();
    }

    [Fact]
    public void FilteredPathTurnsTheArmToTheDataAndPutsThePelvisAtBodyCenter()
    {
        MaintActivity model = Program.StartDance(ModelType.OldModel, -10, 0);
        // The right arm points straight up and the body is shifted to x 1.3, z 2.4, which the
        // pelvis must reach to three decimals.
        List<Vector3> frame = Frame(0.3f, 0.4f, armUp: true);
        Feed(frame, 80);
        Assert.True(Degrees(Bone(model, "RightForeArm").position - Bone(model, "RightArm").position, frame[3] - frame[2]) < 3);
        Assert.Equal(frame[14].x, Bone(model, "Pelvis").position.x, 3);
        Assert.Equal(frame[14].z, Bone(model, "Pelvis").position.z, 3);
    }

    [Fact]
    public void RawPathReachesThePoseWithoutTheNativeFiltersLag()
    {
        float JumpedPelvisX(bool smoothing)
        {
            MaintActivity model = Program.StartDance(ModelType.OldModel, -10, 0);
            Feed(Frame(armUp: true), 80, smoothing);
            Assert.True(Degrees(Bone(model, "RightForeArm").position - Bone(model, "RightArm").position, Vector3.up) < 3);
            // One frame shifts every joint 1 toward +x; the pelvis x that is returned shows how
            // much of that jump got through.
            Feed(Frame(1, armUp: true), 1, smoothing);
            return Bone(model, "Pelvis").position.x;
        }
        float raw = JumpedPelvisX(false);
        // The five-point value of four frames at x 1 and one at x 2: (3 * 2 + 2 * 1 + 1 - 1) / 5.
        Assert.Equal(1.6f, raw, 3);
        // Through the native filter the pelvis lands somewhere else, differing at two decimals.
        Assert.NotEqual(raw, JumpedPelvisX(true), 2);
    }

    [Fact]
    public void DroppedJointTakesLastFramesPositionForOneFrameOnly()
    {
        Program.StartDance(ModelType.OldModel, -10, 0);
        AnimationMgr mgr = AnimationMgr.Instance;
        // No joint data exists before the first frame.
        Assert.Null(mgr.GetBoneData());
        List<bool> valid = Enumerable.Repeat(true, 15).ToList();
        List<Vector3> first = Frame(), second = Frame(0.1f), third = Frame(0.2f);
        mgr.HaveDate(new List<Vector3>(first), valid);
        // Joint 3 gets x 0 and joint 4 a false flag; both come back with the first frame's values
        // while joint 5 passes through, so an x of 0 counts as a drop.
        second[3] = new Vector3(0, second[3].y, second[3].z);
        valid[4] = false;
        mgr.HaveDate(new List<Vector3>(second), valid);
        Assert.Equal(first[3], mgr.GetBoneData()[3]);
        Assert.Equal(first[4], mgr.GetBoneData()[4]);
        Assert.Equal(second[5], mgr.GetBoneData()[5]);
        // Joint 4 is still flagged invalid, yet the third frame's own value comes through, so the
        // substitution lasts one frame.
        mgr.HaveDate(new List<Vector3>(third), valid);
        Assert.Equal(third[4], mgr.GetBoneData()[4]);
    }

    [Fact]
    public void ModelTypesAndBodyAngleSetThePelvisYaw()
    {
        float Yaw(ModelType type, float pelvisAngle)
        {
            MaintActivity model = Program.StartDance(type, -10, pelvisAngle);
            Feed(Frame(), 40);
            return Signed(Bone(model, "Pelvis").localRotation.eulerAngles.y);
        }
        // yoyoModel yaws the pelvis half a turn, compared as an absolute value because 180 and
        // -180 are the same yaw; a body angle of 30 gives a yaw of 30.
        Assert.Equal(0, Yaw(ModelType.OldModel, 0), 1);
        Assert.Equal(180, System.Math.Abs(Yaw(ModelType.yoyoModel, 0)), 1);
        Assert.Equal(30, Yaw(ModelType.OldModel, 30), 1);
    }

    [Fact]
    public void NeckPitchStopsAtItsLimitsWhateverTheHeadAngle()
    {
        float Pitch(float headAngle)
        {
            MaintActivity model = Program.StartDance(ModelType.OldModel, headAngle, 0);
            Feed(Frame(), 80);
            return Signed(Bone(model, "Neck").localRotation.eulerAngles.x);
        }
        // The observed limits are 15 and -40 degrees; -10 lies between them and is kept.
        Assert.Equal(15, Pitch(60), 1);
        Assert.Equal(-40, Pitch(-60), 1);
        Assert.Equal(-10, Pitch(-10), 1);
    }

    [Fact]
    public void PelvisKeepsTheModelsPlacePlusTheDatasMovementOrTakesTheDatasXZ()
    {
        Vector3 Pelvis(bool evalPelvisPosition)
        {
            // A model root at (3, 0, 4) puts the pelvis at (3, 1, 4); the data's centre starts at
            // (1, 1, 2) and then moves 0.3 in x and -0.2 in z.
            MaintActivity model = Program.StartDance(ModelType.OldModel, -10, 0, new Vector3(3, 0, 4));
            AnimationMgr.Instance.IsEvalPelvisPosition = evalPelvisPosition;
            // Settles the smoothing and the native filter before the model's first frame.
            AnimationMgr.Instance.GetMaintActivitys(new MaintActivity[0]);
            Feed(Frame(), 40);
            AnimationMgr.Instance.GetMaintActivitys(new[] { model });
            Feed(Frame(), 1);
            Feed(Frame(0.3f, -0.2f), 40);
            return Bone(model, "Pelvis").position;
        }
        Vector3 kept = Pelvis(true), taken = Pelvis(false);
        // Kept: 3 + 0.3 and 4 - 0.2; taken: the data's own 1.3 and 1.8, with y 1 in both cases.
        Assert.Equal(3.3f, kept.x, 3);
        Assert.Equal(3.8f, kept.z, 3);
        Assert.Equal(1.3f, taken.x, 3);
        Assert.Equal(1.8f, taken.z, 3);
        Assert.Equal(1, taken.y, 3);
    }

    [Fact]
    public void AndroidStartSetsTheFilterWeightToThree()
    {
        float JumpedPelvisX(RuntimePlatform platform)
        {
            // platform is static; the last call sets LinuxPlayer, the stub's default, so later
            // tests see it unchanged.
            Application.platform = platform;
            MaintActivity model = Program.StartDance(ModelType.OldModel, -10, 0);
            Feed(Frame(), 40);
            Feed(Frame(1), 1);
            return Bone(model, "Pelvis").position.x;
        }
        float android = JumpedPelvisX(RuntimePlatform.Android);
        // Before the non-Android run the weight is set to 2 by hand.
        AnimationMgr.SetWeightIndex(2);
        float other = JumpedPelvisX(RuntimePlatform.LinuxPlayer);
        // The smoothed jump (3 * 2 + 2 * 1 + 1 - 1) / 5 = 1.6, weighed against the held 1: (1.6 + (w - 1) * 1) / w.
        Assert.Equal(1.2f, android, 3);
        Assert.Equal(1.3f, other, 3);
    }
}
