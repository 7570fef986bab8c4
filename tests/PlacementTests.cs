/*
 * Steps ARCursorController through one Update at a time and checks which cursor shows, when the
 * static onAnimComplete handler runs and what the right animator last played; one test also checks
 * BoundingBox's cube fit. Step sets plane detection and the pose before each Update, and Accepting
 * installs a handler that records each placed position and reports completion.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PlacementTests
{
    static readonly Vector3 Plane = new Vector3(0.5f, -1, 1.5f);

    static string Step(ARCursorController cursor, bool detectPlane, Vector3 position)
    {
        cursor.detectPlane = detectPlane;
        cursor.pose = new Pose { position = position, rotation = Quaternion.identity };
        cursor.gameObject.SendMessage("Update");
        return Program.Shown(cursor);
    }

    // Steps on the plane until the handler has run, and gives the number of still frames that took.
    static int HoldUntilPlaced(ARCursorController cursor, List<Vector3> placed, Vector3 position)
    {
        int frames = 0;
        // Stops on the frame in which the handler adds a position, or after 300 frames; the right
        // cursor shows while waiting, and none shows on the frame that places.
        for (int count = placed.Count; placed.Count == count && frames < 300; frames++)
        {
            string shown = Step(cursor, true, position);
            Assert.Equal(placed.Count == count ? "right" : "none", shown);
        }
        return frames;
    }

    static List<Vector3> Accepting()
    {
        List<Vector3> placed = new List<Vector3>();
        // The handler is static, so it replaces any handler left by an earlier test.
        ARCursorController.onAnimComplete = (Pose pose, ref bool complete) =>
        {
            placed.Add(pose.position);
            complete = true;
        };
        return placed;
    }

    [Fact]
    public void CursorIsWrongWithoutAPlaneAndPlacesOnceAfterAStillHoldThenCloses()
    {
        List<Vector3> placed = Accepting();
        ARCursorController cursor = Program.LayOutCursor();
        Assert.Equal("wrong", Step(cursor, false, Plane));
        Step(cursor, true, Plane);
        // More than animLength (2 s) at 60 frames a second.
        Assert.Equal(121, HoldUntilPlaced(cursor, placed, Plane));
        Assert.Equal(new[] { Plane }, placed);
        for (int i = 0; i < 200; i++)
            Assert.Equal("none", Step(cursor, true, Plane));
        Assert.Single(placed);
        // After placing, the static open reads false and the cursor stays hidden.
        Assert.False(ARCursorController.open);
    }

    [Fact]
    public void MovingPoseStartsTheHoldAgain()
    {
        List<Vector3> placed = Accepting();
        ARCursorController cursor = Program.LayOutCursor();
        for (int i = 0; i < 100; i++)
            Step(cursor, true, Plane);
        Vector3 moved = Plane + new Vector3(0.01f, 0, 0);
        Step(cursor, true, moved);
        // Any move restarts the hold: the animator was last given the state name null, and placing
        // again takes the full 121 frames.
        Assert.Equal("null", cursor.rightAnim.lastPlayed);
        Assert.Equal(121, HoldUntilPlaced(cursor, placed, moved));
    }

    [Fact]
    public void WithoutAHandlerTheRightCursorStaysAndClosingHidesBothUntilOnEnable()
    {
        ARCursorController.onAnimComplete = null;
        ARCursorController cursor = Program.LayOutCursor();
        for (int i = 0; i < 300; i++)
            Assert.Equal("right", Step(cursor, true, Plane));
        Assert.Equal("right", cursor.rightAnim.lastPlayed);
        // Clearing open hides both cursors whether or not a plane is seen, until OnEnable brings
        // back the wrong cursor for a frame without a plane.
        ARCursorController.open = false;
        Assert.Equal("none", Step(cursor, true, Plane));
        Assert.Equal("none", Step(cursor, false, Plane));
        cursor.gameObject.SendMessage("OnEnable");
        Assert.Equal("wrong", Step(cursor, false, Plane));
    }

    [Fact]
    public void BoundingBoxFitsTheCubeToTheBakedVerticesUnderTheRootScale()
    {
        // The bounds run from (-1, 0, -0.5) to (3, 2, 0.5), so the size is (4, 2, 1) and the
        // centre (1, 1, 0), each halved by the root scale of 2.
        BoundingBox box = Program.LayOutBounds(2, new[] { new Vector3(-1, 0, -0.5f), new Vector3(3, 2, 0.5f), new Vector3(1, 1, 0) });
        box.gameObject.SendMessage("Update");
        Assert.Equal(new Vector3(2, 1, 0.5f), box.cube.transform.localScale);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0), box.cube.transform.localPosition);
    }
}
