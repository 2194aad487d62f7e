/*
 * Once the "sample_app" asset bundle has loaded, puts its texture, normal map and shader on this
 * object's material.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using ZallaNo;

namespace SampleAppLib {
	public class SampleAppCube : MonoBehaviour {
		
		public IEnumerator Start() {
			// Because Start is a coroutine, GetBundle runs only after LoadBundle's coroutine
			// finishes.
			yield return StartCoroutine(CyteraLoader.LoadBundle("sample_app",8));
			AssetBundle ab=CyteraLoader.GetBundle("sample_app");
			Debug.Log("got the bundle: "+ab);

			renderer.material.mainTexture = (Texture2D)ab.Load("texture");
			renderer.material.SetTexture("_BumpMap", (Texture2D)ab.Load("texture_normal"));
			renderer.material.shader = (Shader)ab.Load("Shaders/test",typeof(Shader));
		}

	}
}
