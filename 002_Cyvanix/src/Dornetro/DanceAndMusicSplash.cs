/*
 * Plays a splash sequence driven by a media player's progress, showing one item at a time, and
 * tears itself down once progress reaches EndTime. When it is disabled, it turns on the mode
 * controller if an avatar already exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Cyvanix.Dornetro
{
	public class DanceAndMusicSplash : MonoBehaviour
	{
		public bool AutoDestroy = true;

		public UniversalMediaPlayer ProgressProvider;

		public float ProgressMultiplier = 2f;
		public float EndTime = 1.5f;
	
		public List<SplashItem> Items;

		public GenderSelector GenderSelector;
		public DanceAndMusicModeAdvancedController Controller;

		// Update is called once per frame
		void Update ()
		{
			var progress = this.ProgressProvider.Progress * ProgressMultiplier; 
			// Example: StartTimes 0, 0.5 and 1.0 with Progress 0.3 give a progress of 0.6. The
			// first item at or after that is index 2, so index 1 is shown. At progress 0 the index
			// is -1 and nothing shows; past the last start, the last item shows.
			var item = Items.FirstOrDefault(i=>i.StartTime >= progress);
			var activeIndex = item == null ? Items.Count-1 : Items.IndexOf(item) - 1;

			for(var i=0; i < Items.Count; i++){
				Items[i].Content.gameObject.SetActive(i == activeIndex);
			}

			if(AutoDestroy){
				if(progress >= EndTime){
					// Destroys only this component, then each item's content object.
					Destroy(this);
					foreach(var value in Items){
						Destroy(value.Content.gameObject);
					}
				}
			}
		}

		void OnDisable()
		{
			if(this.GenderSelector.AvatarCreated){
				Controller._(i=>i.gameObject.SetActive(true));
			}
		}
	}

	[System.Serializable]
	public class SplashItem{
		public RectTransform Content;
		public float StartTime;
	}
}
