// Stand-in for NGUI's UIGrid: Reposition lays the shown children out in one row, cellWidth apart,
// in the order they sit under the grid. Nothing is drawn.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public delegate void OnReposition();

    public float cellWidth = 200f;

    public void Reposition()
    {
        Transform t = transform;
        int x = 0;
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            Vector3 p = child.localPosition;
            child.localPosition = new Vector3(x * cellWidth, 0f, p.z);
            x++;
        }
    }
}
