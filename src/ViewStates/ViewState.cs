/*
 * Holds the current view state and sets it to loginView on Start. Assigning a different value
 * marks stateChanged and calls the overridable Refresh. Assigning the same value does nothing, and
 * the stateChanged setter only logs when the flag actually flips.
 */
using UnityEngine;

namespace ViewStates
{
	public class ViewState : GameBaseObject
	{
		private viewStates state_;

		private bool stateChanged_ = true;
		public bool stateChanged {
			get { return stateChanged_; }
			set { 
				if(stateChanged_ == value) {
					return; 
				}
				stateChanged_ = value;
				Debug.Log("stateChanged triggered: " + state_);
			}
		}
		
		public viewStates state{
			get { return state_; }
			set {

				if(state_ == value)
					return;

				state_ = value;
				stateChanged_ = true;
				Refresh();
			}
		}	
		
		void Start () {	
			state = ViewStates.viewStates.loginView;		
		}
		
		// Update is called once per frame
		void Update () {
		}

		protected virtual void Refresh(){
			Debug.Log("viewStates Refresh, new state value: " + state_);
		}
	}
}
