/*
 * Fits a cube to a skinned mesh each frame: Update bakes the mesh's current vertices into a
 * temporary Mesh, RecalculateBounds takes their per-axis minimum and maximum, and AddCollider sets
 * the cube's local scale and position from the size and centre of those bounds.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class BoundingBox : MonoBehaviour
{
    private Bounds m_InitBound;

    /// <summary>
    /// Also stores the result in m_InitBound; with no points the minima stay at float.MaxValue and
    /// the maxima at float.MinValue.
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

        // Size and centre are divided by the root's x scale alone, for all three axes.
        cube.transform.localScale = size / this.transform.root.localScale.x;
        cube.transform.localPosition = bounds.center / this.transform.root.localScale.x;

        // The temporary mesh is destroyed every frame once its vertices have been read.
        GameObject.DestroyImmediate(mesh);
    }

    public GameObject cube;
    public SkinnedMeshRenderer skin;
}
