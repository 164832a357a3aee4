/*
 * Each frame, reads the event system's selected object and, when it carries an AspectButton, shows
 * that button's link name in Name and NamePanel. If the selected object has no AspectButton, the
 * previous link stays. Selecting nothing clears the link and hides both.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Cyvanix.Dornetro
{
	public class AspectInspector : MonoBehaviour
	{
		public			UnityEngine.UI.Image					NamePanel;
		public			Text					Name;
		public			bool					ForceNameVisible;
		public			bool					NameVisibleControlsNamePanelVisible = true;
		public			UnityEngine.Animation				Animation;

		private			DocumentLink			link;
		public			DocumentLink			Link
		{
			get{ return link; }
			// Only a change to a non-null link rewinds and replays Animation, so the same button
			// staying selected doesn't restart it every frame.
			protected set
			{
				if( link!=value )
				{
					link				=value;
					if( link!=null&&Animation!=null )
					{
						Animation.Rewind( );
						Animation.Play( );
					}
				}
			}
		}

		private void Update( )
		{
			GameObject						go=EventSystem.current.currentSelectedGameObject;
			if( go!=null )
			{
				AspectButton				button=go.GetComponent<AspectButton>( );
				if( button!=null )
				{
					Link					=button.Link;
				}
			}
			else
			{
				Link						=null;
			}

			if( Link!=null )
			{
				Name._
				(
					i=>
					{
						i.text				=Link.Name;
						// ForceNameVisible overrides a link's hidden name.
						i.enabled			=ForceNameVisible||Link.NameVisible;
						// When this flag is off, the panel's enabled state is left as it was.
						if( NameVisibleControlsNamePanelVisible )
						{
							NamePanel._
							(
								p=>
								{
									p.enabled=i.enabled;
								}
							);
						}
					}
				);
			}
			else
			{
				Name._
				(
					i=>
					{
						i.enabled			=false;
					}
				);
				NamePanel._
				(
					i=>
					{
						i.enabled			=false;
					}
				);
			}
		}
	}
}
