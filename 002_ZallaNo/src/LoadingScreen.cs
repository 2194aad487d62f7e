using UnityEngine;

namespace ZallaNo
{
    /// <summary>
    /// ExecuteInEditMode lets the overlay draw in the editor as well.
    /// </summary>
    [ExecuteInEditMode]
    public class LoadingScreen : MonoBehaviour
    {
        public Material mat;
        public Transform loadingIndicator;
        float elapsed = 0;

        /// <summary>
        /// Called to render the loading screen. It is called automatically due to
        /// the script attached
        /// </summary>
        void OnRenderObject()
        {

            // Without a material the quad cannot be drawn, so rendering stops here.
            if (!mat)
            {
                Debug.LogError("Please Assign a material on the inspector");

                return;
            }

            GL.PushMatrix();
            mat.SetPass(0);

            // Ortho coordinates run 0 to 1, so the quad below fills the whole screen.
            GL.LoadOrtho(); // this sets the area that displays

            // GL is very particular about method order.
            GL.Begin(GL.QUADS); // Quad mode takes 4 vertices
            GL.TexCoord2(0.0f, 0.0f);  // set the minimum for the texture
            GL.Vertex3(0, 0, 0);

            GL.TexCoord2(0.0f, 1.0f); // set the top-left 
            GL.Vertex3(0, 1, 0);

            GL.TexCoord2(1.0f, 1.0f);
            GL.Vertex3(1, 1, 0);

            GL.TexCoord2(1.0f, 0.0f);
            GL.Vertex3(1, 0, 0);
            GL.End();

            GL.PopMatrix();
        }

        // rotate the spinner in the middle of the screen
        void Update()
        {
            elapsed += Time.deltaTime;

            // The spinner moves in steps: 12.5 degrees every half second, a full turn in about
            // 14.4 seconds.
            if (elapsed > 0.5f)
            {
                elapsed = 0;
                loadingIndicator.Rotate(0, 0, 12.5f);
            }
        }

        void OnEnable()
        {
            loadingIndicator.gameObject.SetActive(true);
        }

        void OnDisable()
        {
            // Checked here because the indicator may already be destroyed during teardown.
            if (loadingIndicator)
            {
                loadingIndicator.gameObject.SetActive(false);
            }
        }
    }

}
