/*
 * Draws a reference grid on the ground plane with immediate-mode GL after the camera renders. It
 * draws a translucent 20×20 quad spanning -10 to 10 on X and Z, then 21 lines in each direction at
 * one-unit spacing, with the lines through zero drawn in red. The material is built from the
 * shader in Start.
 */
using UnityEngine;

public class GridManager : MonoBehaviour
{
    public Shader shader;
    private Material material;
    const int xGridGate = 1;
    const int yGridGate = 1;
    private GameObject grid;
    public Camera camera;

    void Start()
    {
        material = new Material(shader);
        grid = new GameObject("Grid");
    }

    /// <summary>
    /// Unity calls OnPostRender only on scripts attached to a camera, so this component has to be
    /// on one.
    /// </summary>
    void OnPostRender()
    {
        Vector3 min = new Vector3(-10, 0, -10);
        Vector3 max = new Vector3(10, 0, 10);

        // SetPass must come before the GL calls so that the geometry is drawn with this material.
        material.SetPass(0);

        GL.PushMatrix();
        // The grid object's matrix decides where the grid is drawn; it is created at the origin.
        GL.MultMatrix(grid.transform.localToWorldMatrix);
        GL.Begin(GL.QUADS);
        GL.Color(new Color(1, 1, 1, 0.1f));

        GL.Vertex3(min.x, 0, min.z);
        GL.Vertex3(max.x, 0, min.z);
        GL.Vertex3(max.x, 0, max.z);
        GL.Vertex3(min.x, 0, max.z);

        GL.End();

        for (int i = (int)min.x; i <= (int)max.x; i++)
        {
            GL.Begin(GL.LINES);
            if (i == 0)
            {
                GL.Color(new Color(1, 0, 0, 0.3f));
            }
            else
            {
                GL.Color(new Color(0.3f, 0.3f, 0.3f, 0.5f));
            }
            GL.Vertex3(i, 0, min.z);
            GL.Vertex3(i, 0, max.z);
            GL.End();
        }

        for (int i = (int)min.z; i <= (int)max.z; i++)
        {
            GL.Begin(GL.LINES);
            if (i == 0)
            {
                GL.Color(new Color(1, 0, 0, 0.3f));
            }
            else
            {
                GL.Color(new Color(0.3f, 0.3f, 0.3f, 0.5f));
            }
            GL.Vertex3(min.x, 0, i);
            GL.Vertex3(max.x, 0, i);
            GL.End();
        }

        GL.PopMatrix();
    }

}
