/*
 * Lets the user pick a default male or female avatar when none exists, and records in
 * AvatarCreated whether an avatar is present.
 */
using UnityEngine;

namespace Cyvanix.Dornetro
{
	public class GenderSelector : MonoBehaviour
	{

		public AspectListView Target;
		public RectTransform Selector;
		public GameObject WillBeStartedOnHideSelector;

		public bool ShowSelectorIfEmptyAvatarOnStart = true;
		

		public bool AvatarCreated{ get; protected set; }


		public void ShowSelector(){
			this.Selector._(s=>s.gameObject.SetActive(true));
		}

		public void HideSelector(){
			this.Selector._(s=>s.gameObject.SetActive(false));
			// Hiding the selector also activates the follow-up object.
			this.WillBeStartedOnHideSelector._(s=>s.gameObject.SetActive(true));
		}

		public void ResetToDefaultMale(){
			this.HideSelector();
			this.Target.ResetToDefaultMale();
			// Set only after the target has been reset, so DanceAndMusicSplash sees true only once
			// a default avatar has really been applied.
			AvatarCreated = true;
		}
		
		public void ResetToDefaultFemale(){
			this.HideSelector();
			this.Target.ResetToDefaultFemale();
			AvatarCreated = true;
		}

		void Start()
		{
			if(ShowSelectorIfEmptyAvatarOnStart){
				Target._(i=>{
					Target.AvatarAspect._(a=>{
						// A null aspect or one with no models counts as empty and shows the
						// selector. Otherwise the avatar is marked as created without showing
						// anything.
						if(a.Aspect == null || a.Aspect.Models.Count == 0){
							ShowSelector();
						}
						else{
							AvatarCreated = true;
						}
					});
				});
			}
		}
	}
}
