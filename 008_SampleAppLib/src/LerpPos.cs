using UnityEngine;
using System.Collections;

public class LerpPos : MonoBehaviour {

	public Vector3 StartPos;
	public Vector3 EndPos;

	public float LerpLength = 60;

	// Use this for initialization
	void Start () {
		StartCoroutine (DoLerp ());
	}

	public IEnumerator DoLerp(){
		// Linear move from StartPos to EndPos over LerpLength seconds, begun at Start.
		for( float t=0; t<LerpLength; t+=Time.deltaTime )
		{
			transform.localPosition = Vector3.Lerp( StartPos, EndPos, t/LerpLength );
			yield return null;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
