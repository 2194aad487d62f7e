using UnityEngine;
using System.Collections;

public class LoadingHider : MonoBehaviour {

	public Material mat;

	#region Functions
	/// <summary>
	/// Culling off, no depth write and ZTest 8 (CompareFunction.Always) so the quad covers
	/// everything drawn.
	/// </summary>
	public void Start(){
		mat.SetInt("_Cull", 0);
		mat.SetInt("_ZWrite",0);
		mat.SetInt("_ZTest", 8);

		StartCoroutine (DrawHide ());
	}

	/// <summary>
	/// One full-screen quad after the first frame; OnPostRender repeats it each frame on a camera.
	/// </summary>
	IEnumerator DrawHide(){
		yield return new WaitForEndOfFrame();
		GL.PushMatrix(); // Save orth matrix
		
		// Maps 0..1 to the whole screen.
		GL.LoadOrtho(); // Set correct matrix
		mat.SetPass(0);
		GL.Begin(GL.QUADS);
		GL.Vertex3(0f, 0f, 0f);
		GL.Vertex3(1f, 0f, 0f);
		GL.Vertex3(1f, 1f, 0f);
		GL.Vertex3(0f, 1f, 0f);
		GL.End();
		
		GL.PopMatrix(); // Restore the non-orth matrix
	}

	public void OnPostRender(){
		GL.PushMatrix(); // Save orth matrix
		GL.LoadOrtho();  // Set correct matrix
		mat.SetPass(0);
		GL.Begin(GL.QUADS);
		GL.Vertex3(0f, 0f, 0f);
		GL.Vertex3(1f, 0f, 0f);
		GL.Vertex3(1f, 1f, 0f);
		GL.Vertex3(0f, 1f, 0f);
		GL.End();
		GL.PopMatrix(); // Restore the non-orth matrix		
	}
	#endregion
}
