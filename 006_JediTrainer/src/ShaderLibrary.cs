using UnityEngine;
using System.Collections.Generic;

namespace JediTrainer
{
	/// <summary>
	/// Finds each shader once by name and keeps it until Release.
	/// </summary>
	public static class ShaderLibrary
	{
		private static Dictionary<string, Shader> shaders = new Dictionary<string, Shader> ();

		public static Shader GetShader (string name)
		{
			Shader shader;
			if (!shaders.TryGetValue (name, out shader)) {
				shader = Shader.Find (name);
				shaders [name] = shader;
			}
			return shader;
		}

		public static void Release ()
		{
			Debug.Log ("Releasing " + shaders.Count + " shaders");
			shaders.Clear ();
		}
	}
}
