using UnityEngine;
using UnityEngine.UI;

namespace Trigger.UI
{
/// <summary>
/// UI asset base class
/// </summary>
public class UIAsset : MonoBehaviour
{
	/// <summary>
	/// Gets the rect transform.
	/// </summary>
	/// <value>The rect transform.</value>
	public RectTransform RectTransform { get; protected set; }

	/// <summary>
	/// Cache some data
	/// </summary>
	protected virtual void Awake()
	{
		// Null until Awake runs. Subclasses that override Awake must call base.Awake to get it.
		RectTransform = GetComponent<RectTransform>();
	}
}
}
