/*
 * Shows or hides one asset container as its Vuforia target gains or loses tracking. Start
 * registers this handler with the TrackableBehaviour on the same object. Each state change then
 * activates arTarget for the detected, tracked or extended-tracked status and deactivates it for
 * any other status. ExperienceDatabase adds this component and assigns arTarget.
 */
using UnityEngine;

namespace Vuforia{

	public class ARTargetEvents : MonoBehaviour,
					ITrackableEventHandler
	{
		public GameObject arTarget;
		#region PRIVATE_MEMBER_VARIABLES

		private TrackableBehaviour mTrackableBehaviour;

		#endregion // PRIVATE_MEMBER_VARIABLES
		#region UNTIY_MONOBEHAVIOUR_METHODS

		void Start()
		{
			mTrackableBehaviour = GetComponent<TrackableBehaviour>();
			// Without a TrackableBehaviour on this object, no handler is registered and arTarget
			// is never toggled.
			if (mTrackableBehaviour)
			{
				mTrackableBehaviour.RegisterTrackableEventHandler(this);
			}
		}

		#endregion // UNTIY_MONOBEHAVIOUR_METHODS

		#region PUBLIC_METHODS

		/// <summary>
		/// Implementation of the ITrackableEventHandler function called when the
		/// tracking state changes.
		/// </summary>
		public void OnTrackableStateChanged(
						TrackableBehaviour.Status previousStatus,
						TrackableBehaviour.Status newStatus)
		{
			if (newStatus == TrackableBehaviour.Status.DETECTED ||
				newStatus == TrackableBehaviour.Status.TRACKED ||
				newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
			{
				OnTrackingFound();


				var targetname = gameObject.name;
				// Removes the "_AR" suffix that ExperienceDatabase appends, giving back the
				// trackable name. It is used only in the log line.
				targetname = targetname.Replace("_AR", string.Empty);
				Debug.Log("NEW STUFF: " + targetname);


			}
			else
			{
				OnTrackingLost();
			}
		}

		#endregion // PUBLIC_METHODS

		#region PRIVATE_METHODS



		void OnTrackingFound()
		{
			// Activating the container raises OnEnable on its prefabs, which runs their show
			// logic.
			arTarget.SetActive(true);
		}


		void OnTrackingLost()
		{
			arTarget.SetActive(false);
		}



		#endregion // PRIVATE_METHODS
	}
}
