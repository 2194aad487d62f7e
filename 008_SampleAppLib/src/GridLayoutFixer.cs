/*
 * Every frame, uses two fixed columns when the screen is taller than about 1.63 times its width
 * (1920 by 1080 gives 1.78) and a flexible grid otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class GridLayoutFixer : MonoBehaviour {

	public GridLayoutGroup group;

	public void Start(){
		Refresh ();
	}

	public void OnEnable()
	{
		Refresh ();
	}

	public void Update(){
		Refresh ();
	}

	public void Refresh()
	{
		if ( Screen.height / (float)Screen.width > 1.6277778f ) 
		{
			group.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
			group.constraintCount = 2;
		}
		else 
		{
			group.constraint = GridLayoutGroup.Constraint.Flexible;
		}
	}
}
