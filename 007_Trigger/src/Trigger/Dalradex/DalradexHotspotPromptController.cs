/*
 * Turns a prompt on through its Animator's IsOn flag whenever the object is enabled during a first
 * launch, and keeps it off once Dismiss has been called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Dalradex
{
    public class DalradexHotspotPromptController : MonoBehaviour
	{
		public DalradexApp App;
		
		private Animator _animator;
		private bool _dismissed;
		
		
		//////////////////////////////////////////////////////
		//  Lifecycle Methods
		//////////////////////////////////////////////////////
		
		void Awake()
		{
			_animator = GetComponent<Animator>();
		}
		
		void OnEnable()
		{
			if (App.IsFirstLaunch && !_dismissed)
			{
				_animator.SetBool("IsOn", true);
			}
		}


        //////////////////////////////////////////////////////
        //  Methods
        //////////////////////////////////////////////////////
		
        public void Dismiss()
        {
	        _animator.SetBool("IsOn", false);
	        // This flag stays set on this instance, so later OnEnable calls skip reopening the
	        // prompt.
	        _dismissed = true;
        }
	}
}
