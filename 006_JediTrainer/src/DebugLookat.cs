using UnityEngine;

namespace JediTrainer
{
	public class DebugLookat : MonoBehaviour
	{
		public GameObject lookatObj;
		// Use this for initialization
		void Start ()
		{
		
		}
	
		// Update is called once per frame
		void Update ()
		{
			// lookatObj must be assigned; if it is left unassigned, this throws every frame.
			transform.LookAt(lookatObj.transform.position);
		}
	}
}
