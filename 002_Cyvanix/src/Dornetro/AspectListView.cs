/*
 * Builds AspectButton children for the folder currently open on AvatarAspect and turns clicks on
 * them into equip, favorite, reset and random actions. Update compares lastFolder with
 * AvatarAspect.CurrentFolder each frame. On a change it runs RefreshFolder, which destroys the old
 * buttons and builds either a fixed set for special keyword folders or search results. It then
 * marks the equipped buttons and selects one. Clicks run through a coroutine that shows
 * ProgressRequest and lets one click run at a time. Start waits for the registrar before opening
 * the view and subscribing to lock events, which OnDestroy removes.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Start fetches both components with GetComponent, so they must be on the same object.
	/// </summary>
	[RequireComponent(typeof(ThumbnailLoader),typeof(ProgressRequest))]
	public class AspectListView : MonoBehaviour
	{
		public			LockedItemReaction		LockedItemReaction;
		public			DornetroAvatarAspect		AvatarAspect;
		public			AspectButton			ButtonPrefab;
		public			AspectButton			MaleButtonPrefab;
		public			AspectButton			FemaleButtonPrefab;
		public			AspectButton			RandomButtonPrefab;
		public			Sprite					FavoritesThumbnail;
		public			Sprite					FavoriteGetThumbnail;
		public			Sprite					FavoriteSetThumbnail;
		public			Sprite					FavoriteClearThumbnail;
		public			Sprite					UnregisteredFavoriteThumbnail;
		public			Sprite					RegisteredFavoriteThumbnail;
		public			Sprite					EditThumbnail;
		public			List<Sprite>			FavoriteNumberSprites;
		[Header("Settings for Favorites")]
		public			string					FavoriteButtonTextFormat="{0}";
		public			int						FavoriteButtonTextNumberOffset=1;
		public			GameObject				ExpandedPanel;
		public			GameObject				FoldoutPanel;
		public			bool					UseCloseButton=true;
		public			bool					OpenOnStart=true;
		public			bool					ResetFoldersOnOpen=true;
		public			bool					ResetFoldersOnClose=true;
		public			AspectButton			Close;
		public			AspectButton			Back;
		[Header("Intial Folder")]
		public			string					InitialFolderName="View Home";
		public			string					InitialFolderKeywords="@view.home";
		public			string					InitialFolderIncludingKeywords="@view.home.items";
		public			string					InitialFolderExcludingKeywords="obsolete";
		public			System.Random			Random;
		[Header("Settings when the avatar has an AspectStorage component")]
		public			bool					SaveOnEquip=true;
		public			bool					SaveOnClose;

		/// <summary>
		/// The folder the current buttons were built for; Update rebuilds when it differs from
		/// AvatarAspect.CurrentFolder.
		/// </summary>
		private			DocumentLink			lastFolder;
		private			ThumbnailLoader			thumbnailLoader;
		/// <summary>
		/// Pending scroll started by Select; ClearButtons stops it before the buttons are
		/// destroyed.
		/// </summary>
		private			Coroutine				coroutineScrollTo;
		/// <summary>
		/// Set by OpenViewDelayed and consumed by the next Update call.
		/// </summary>
		private			bool					openView;
		/// <summary>
		/// Non-null while a click is in progress; Click ignores new clicks until ClickCoroutine
		/// resets it.
		/// </summary>
		private			Coroutine				coroutineClick;

		public event Action<AspectListView>			Equipped;

		public void CloseView( )
		{
			ExpandedPanel._( i=>i.SetActive( false ) );
			FoldoutPanel._( i=>i.SetActive( true ) );

			if( SaveOnClose )
			{
				Save( );
			}
		}
		public void OpenViewDelayed( )
		{
			openView						=true;
		}
		public void OpenView( )
		{
			ExpandedPanel._( i=>i.SetActive( true ) );
			FoldoutPanel._( i=>i.SetActive( false ) );

			if( ResetFoldersOnOpen )
			{
				// Update runs at once so a folder change from ResetFolders rebuilds the buttons in
				// this call rather than next frame.
				Deselect( );
				ResetFolders( );
				Update( );
			}
		}


		private void Start( )
		{
			thumbnailLoader					=GetComponent<ThumbnailLoader>( );
			ProgressRequest					=GetComponent<ProgressRequest>( );
			// A Random assigned beforehand is kept; one is created only if none is set.
			Random							??=new System.Random( );
			ResetFolders( );
			Close._( i=>i.gameObject.SetActive( UseCloseButton ) );
			// Anything that reads the avatar's aspect, folders or items waits until the registrar
			// has awoken.
			AvatarAspect.Registrar.DoAfterAwoke
			(
				( )=>
				{
					// An empty aspect lets UpdateEquippedStates and ClickImmediate read Models
					// before anything is equipped.
					AvatarAspect.Aspect		??=new AvatarAspect{Models=new List<DocumentLink>( )};
					if( OpenOnStart )
					{
						OpenView( );
					}
					else
					{
						CloseView( );
					}
					RefreshFolder( );
					AvatarAspect.LockUnlockItems._( i=>{i.Locked+=ItemLocked;i.Unlocked+=ItemUnlocked;} );
				}
			);
		}

		private void OnDestroy( )
		{
			AvatarAspect.LockUnlockItems._( i=>{i.Locked-=ItemLocked;i.Unlocked-=ItemUnlocked;} );
		}

		/// <summary>
		/// Marks every current button whose link id equals the locked id; ItemUnlocked mirrors this
		/// with Locked=false.
		/// </summary>
		private void ItemLocked( DornetroId id )
		{
			var guid						=(Guid)id;
			foreach( var button in Buttons )
			{
				void lockIfSameId( DocumentLink l )
				{
					if( l.Id==guid )
					{
						button.Locked		=true;
					}
				}
				button.Link._(lockIfSameId);
			}
		}

		private void ItemUnlocked( DornetroId id )
		{
			var guid						=(Guid)id;
			foreach( var button in Buttons )
			{
				void unlockIfSameId( DocumentLink l )
				{
					if( l.Id==guid )
					{
						button.Locked		=false;
					}
				}
				button.Link._(unlockIfSameId);
			}
		}

		/// <summary>
		/// Saves first if SaveOnEquip is set, then raises Equipped with this view.
		/// </summary>
		private void OnEquip( )
		{
			if( SaveOnEquip )
			{
				Save( );
			}
			Equipped._( e=>e( this ) );
		}

		private void OnFavoriteSet( )
		{
			Save( );
		}

		public void Save( )
		{
			AvatarAspect._( i=>i.Apply<AspectStorage>( s=>s.Save( ) ) );
		}

		public void ResetToDefaultMale( )
		{
			ResetToDefault( Gender.Male );
			OnEquip( );
		}
		public void ResetToDefaultFemale( )
		{
			ResetToDefault( Gender.Female );
			OnEquip( );
		}
		/// <summary>
		/// Unlike the Male/Female variants, this doesn't call OnEquip, so it neither saves nor
		/// raises Equipped.
		/// </summary>
		public void ResetToDefault( Gender gender )
		{
			AvatarAspect.ResetToDefault( gender );
			ResetFolders( );
			RefreshFolder( );
		}
		public void ApplyAspectAtRandom( )
		{
			// OnEquip runs before RefreshFolder, so saving and Equipped handlers see the new
			// aspect before the buttons are rebuilt.
			AvatarAspect.ApplyAspectAtRandom( Random );
			OnEquip( );
			RefreshFolder( );
		}

		public void BackFolder( )
		{
			AvatarAspect._( i=>{if( i.CanBackFolder ){AvatarAspect.BackFolder( );}} );
		}

		private DocumentLink CreateInitialFolder( )
		{
			return new DocumentLink
			{
				Name						=InitialFolderName,
				NameVisible					=false,
				Keywords					=InitialFolderKeywords,
				Folder						=new FolderQuery
				{
					Enabled					=true,
					Keywords				=InitialFolderIncludingKeywords,
					SearchKeywords			=string.Empty,
					ExcludingKeywords		=InitialFolderExcludingKeywords,
					ExcludingSearchKeywords	=string.Empty
				}
			};
		}

		/// <summary>
		/// Empties the folder stack and opens a freshly created initial folder.
		/// </summary>
		public void ResetFolders( )
		{
			AvatarAspect._
			(
				( i )=>
				{
					i.Folders.Clear( );
					i.GoFolder
					(
						    CreateInitialFolder()
					);
				}
			);
		}


		public AspectButton[] Buttons
		{
			get
			{
				// Each access searches the hierarchy again, so loops see the children as they are
				// at that moment.
				return GetComponentsInChildren<AspectButton>( );
			}
		}
		public void ClearButtons( )
		{
			if( coroutineScrollTo!=null )
			{
				StopCoroutine( coroutineScrollTo );
				coroutineScrollTo			=null;
			}
			thumbnailLoader._( i=>{i.Clear( );} );
			foreach( var i in Buttons )
			{
				// Destroy is deferred to the end of the frame, so the old buttons are deactivated to
				// leave Buttons now.
				i.gameObject.SetActive( false );
				Destroy( i.gameObject );
			}
		}

		/// <summary>
		/// With format "{0}", index 0 and offset 1, this gives "1". A malformed format such as
		/// "{1}" makes string.Format throw, so the plain index "0" is returned without the offset.
		/// </summary>
		public string FormatFavoriteButtonText( string format, int index )
		{
			string result;
			try
			{
				result						=string.Format( format, index+FavoriteButtonTextNumberOffset );
			}
			catch
			{
				result						=index.ToString( );
			}
			return result;
		}

		/// <summary>
		/// Shared lazily built map from folder keywords to a case number; only exact keyword
		/// matches count.
		/// </summary>
		private static Dictionary<string, int>	specialFolders;

		public bool TryRefreshFolderAsSpecial( )
		{
			var keywords					=lastFolder.Keywords;
			if( keywords!=null )
			{
				specialFolders				??=
					new Dictionary<string, int>
					{
						{"@view.home",		0},
						{"@favorites",		1},
						{"@favorites.set",	2},
						{"@favorites.get",	3},
						{"@favorites.clear",4}
					};
				if( specialFolders.TryGetValue( keywords, out var index ) )
				{
					// Each matched case returns true after building its buttons. Keywords not in
					// the table return false, and RefreshFolder then runs a search instead.
					switch( index )
					{
					// Home view: Favorites folder, default male and female, random, and an edit
					// folder leading to AspectHomeFolder.
					case 0:			//@view.home
						CreateFolderButton
						(
							keywords:	"@favorites",
							thumbnail:	FavoritesThumbnail,
							name:		"Favorites"
						);
						CreateButtonWithName
						(
							prefab:		MaleButtonPrefab,
							name:		"Male's default"
						);
						CreateButtonWithName
						(
							prefab:		FemaleButtonPrefab,
							name:		"Female's default"
						);
						CreateButtonWithName
						(
							prefab:		RandomButtonPrefab,
							name:		"Random"
						);
						CreateFolderButton
						(
							link:		AvatarAspect.AspectHomeFolder,
							thumbnail:	EditThumbnail
						);
					return				true;
					case 1:			//@favorites
						CreateFolderButton
						(
							keywords:	"@favorites.get",
							thumbnail:	FavoriteGetThumbnail,
							name:		"Apply a favorite"
						);
						CreateFolderButton
						(
							keywords:	"@favorites.set",
							thumbnail:	FavoriteSetThumbnail,
							name:		"Register as a favorite"
						);
						CreateFolderButton
						(
							keywords:	"@favorites.clear",
							thumbnail:	FavoriteClearThumbnail,
							name:		"Clear a favorite"
						);
					return				true;
					case 2:			//@favorites.set
						// The three favorite cases differ only in action and name prefix. Their
						// buttons are built through Apply<AspectFavorites> with its Aspects list.
						AvatarAspect.Apply<AspectFavorites>
						(
							i=>
							{
								CreateFavoriteButtons
								(
									aspects:i.Aspects,
									action:"set",
									nameFormat:"Register to the fave "+FavoriteButtonTextFormat
								);
							}
						);
					return				true;
					case 3:			//@favorites.get
						AvatarAspect.Apply<AspectFavorites>
						(
							i=>
							{
								CreateFavoriteButtons
								(
									aspects:i.Aspects,
									action:"get",
									nameFormat:"Apply the fave "+FavoriteButtonTextFormat
								);
							}
						);
					return				true;
					case 4:			//@favorites.clear
						AvatarAspect.Apply<AspectFavorites>
						(
							i=>
							{
								CreateFavoriteButtons
								(
									aspects:i.Aspects,
									action:"clear",
									nameFormat:"Clear the fave "+FavoriteButtonTextFormat
								);
							}
						);
					return				true;
					}
				}
			}
			return						false;
		}
		public void RefreshFolderAsDefault( )
		{
			// One button per match from the registrar's items, filtered by the avatar's gender and
			// the folder's query.
			var results						=Searcher.Matches( AvatarAspect.Registrar.Items, AvatarAspect.Gender, lastFolder.Folder, true );
			foreach( var i in results )
			{
				CreateButton
				(
					link:					i
				);
			}
		}
		public void RefreshFolder( )
		{
			// Buttons are cleared first, so the equip marking and selection below see only the new
			// ones.
			ClearButtons( );
			lastFolder						=AvatarAspect.CurrentFolder;
			if( !TryRefreshFolderAsSpecial( ) )
			{
				RefreshFolderAsDefault( );
			}
			// Equipped flags must be set before SelectEquippedButton, which picks the first
			// equipped button.
			UpdateEquippedStates( );
			SelectEquippedButton( );
		}

		/// <summary>
		/// Creates the folder button.
		/// </summary>
		/// <returns>The folder button.</returns>
		/// <param name="link">Link.</param>
		public AspectButton CreateFolderButton( DocumentLink link, Sprite thumbnail )
		{
			var button						=CreateButton( );
			button.Link						=link;
			button.ThumbnailImage.sprite	=thumbnail;
			return button;
		}
		public AspectButton CreateFolderButton( string keywords, Sprite thumbnail, string name )
		{
			var button						=CreateButton( );
			// NameVisible is true only when a name was given; the empty query strings are filled
			// in explicitly rather than left unset.
			button.Link						=new DocumentLink
			{
				Name						=name,
				NameVisible					=name!=null,
				Keywords					=keywords,
				Folder						=new FolderQuery
				{
					Enabled					=true,
					Keywords				=string.Empty,
					SearchKeywords			=string.Empty,
					ExcludingKeywords		=string.Empty,
					ExcludingSearchKeywords	=string.Empty,
				}
			};
			button.ThumbnailImage.sprite	=thumbnail;
			return button;
		}

		public void CreateFavoriteButtons( List<AvatarAspect> aspects, string action, string nameFormat )
		{
			// The index drives both the text and the number sprite. ElementAtOrDefault gives null
			// past the end of FavoriteNumberSprites, so later favorites fall back to text.
			for( int i=0; i<aspects.Count; i++ )
			{
				CreateFavoriteButton
				(
					aspect:					aspects[i],
					action:					action,
					buttonText:				FormatFavoriteButtonText( FavoriteButtonTextFormat, i ),
					name:					FormatFavoriteButtonText( nameFormat, i ),
					numberSprite:			FavoriteNumberSprites.ElementAtOrDefault( i )
				);
			}
		}
		public AspectButton CreateFavoriteButton( AvatarAspect aspect, string action, string buttonText, string name, Sprite numberSprite )
		{
			var button						=CreateButton( );
			        button.Aspect			=aspect;
			        button.Action			=action;
			        // The name falls back to the aspect's name, but visibility follows aspect.Name
			        // even when name was given.
			        button.Link				=new DocumentLink{Name=name??aspect.Name,NameVisible=aspect.Name!=null};
			if( numberSprite!=null )
			{
				button.SubImage._
				(
					i=>
					{
						i.enabled			=true;
						i.sprite			=numberSprite;
					}
				);
			}
			else if( buttonText!=null )
			{
				// The prefab needs a child named "Text" with a Text component, or this line
				// throws.
				var text					=button.transform.Find("Text").GetComponent<Text>( );
				text.enabled				=true;
				text.text					=buttonText;
			} 
			UpdateFavoriteThumbnail( button );
			return button;
		}

		public AspectButton CreateButton( DocumentLink link )
		{
			var button						=CreateButton( );
			        button.Link				=link;
			        // Lock state is read from LockUnlockItems.IsLocked for the link's id, so items
			        // locked earlier show as locked when rebuilt.
			        button.Locked			=AvatarAspect._(
															a=>a.LockUnlockItems._(
																					i=>i.IsLocked(
																									(DornetroId)link._(l=>l.Id,Guid.Empty)
																					),
																					false
															),
															false
											);
			// Registers the button with the thumbnail loader, which ClearButtons clears on the
			// next rebuild.
			thumbnailLoader.Join( button );
			return button;
		}
		public AspectButton CreateButton( )
		{
			return CreateButton( ButtonPrefab, null );
		}
		public AspectButton CreateButton( string name )
		{
			var button						=CreateButton( );
			        button.Link				=new DocumentLink
			{
				Name						=name,
				NameVisible					=name!=null
			};
			return button;
		}
		public AspectButton CreateButton( AspectButton prefab, DocumentLink link )
		{
			var go							=Instantiate( prefab.gameObject );
			go.transform.SetParent( transform );
			    // SetParent keeps the world transform by default, which can change the local
			    // scale; resetting it keeps the prefab's size.
			    go.transform.localScale		=Vector3.one;
			var button						=go.GetComponent<AspectButton>( );
			    button.Link					=link;
			return button;
		}
		public AspectButton CreateButtonWithName( AspectButton prefab, string name )
		{
			return CreateButton( prefab, new DocumentLink
			{
				Name						=name,
				NameVisible					=name!=null,
			} );
		}

		public void Update( )
		{
			if( openView )
			{
				openView					=false;
				OpenView( );
			}
			if( lastFolder!=AvatarAspect.CurrentFolder )
			{
				RefreshFolder( );
			}
			// The Back button is enabled or disabled every frame to match CanBackFolder.
			Back._( i=>i.Apply<Button>( j=>j.interactable=AvatarAspect.CanBackFolder ) );
		}

		private void UpdateFavoriteThumbnail( AspectButton button )
		{
			// A favorite counts as registered as soon as it holds any model.
			button.ThumbnailImage.sprite	=button.Aspect.Models.Any( )?RegisteredFavoriteThumbnail:UnregisteredFavoriteThumbnail;
		}

		public static void Copy( AvatarAspect to, AvatarAspect from )
		{
			// A new list is made, so a later Models.Clear on one aspect leaves the other intact;
			// the DocumentLink entries themselves are shared.
			to.Models						=from.Models.Select( i=>i ).ToList( );
			to.Gender						=from.Gender;
		}

		private static 	bool IsEquivalent( AvatarAspect to, AvatarAspect from )
		{
			// Compares as sets, in both directions, using DocumentLink's default equality: [A,B]
			// and [B,A,A] are equivalent, but [A] and [A,B] are not.
			return !to.Models.Except( from.Models ).Any( ) && !from.Models.Except( to.Models ).Any( );
		}

		private static Dictionary<string,int>			actions;

		private void ExecuteAction( AspectButton button )
		{
			if( button.Action==null )
			{
				return;
			}
			actions					??=
				new Dictionary<string, int>
				{
					{"get",		0},
					{"set",		1},
					{"clear",	2},
					{"male",	3},
					{"female",	4},
					{"random",	5}
				};
			if( actions.TryGetValue( button.Action, out var index ) )
			{
				switch( index )
				{
				case 0:		//get
					// Applies only a named favorite that holds models and differs from what is
					// worn. It copies the favorite into the current aspect, applies it, then
					// updates the thumbnail and equipped marks.
					if( button.Aspect!=null&&!string.IsNullOrEmpty( button.Aspect.Name )&&button.Aspect.Models.Any( )&&!IsEquivalent( AvatarAspect.Aspect, button.Aspect ) )
					{
						Copy( AvatarAspect.Aspect, button.Aspect );
						AvatarAspect.Apply( AvatarAspect.Aspect );
						OnEquip( );
						UpdateFavoriteThumbnail( button );
						UpdateEquippedStates( );
					}
				break;
				case 1:		//set
					if( button.Aspect!=null&&!string.IsNullOrEmpty( button.Aspect.Name ) )
					{
						// Copies the worn aspect into the favorite and saves.
						Copy( button.Aspect, AvatarAspect.Aspect );
						OnFavoriteSet( );
						UpdateFavoriteThumbnail( button );
					}
				break;
				case 2:		//clear
					if( button.Aspect!=null&&!string.IsNullOrEmpty( button.Aspect.Name ) )
					{
						// Empties the favorite, saves, and the thumbnail switches to the
						// unregistered sprite.
						button.Aspect.Models.Clear( );
						OnFavoriteSet( );
						UpdateFavoriteThumbnail( button );
					}
				break;
				case 3:		//male
					ResetToDefaultMale( );
				break;
				case 4:		//female
					ResetToDefaultFemale( );
				break;
				case 5:		//random
					ApplyAspectAtRandom( );
				break;
				}
			}
		}

		private void PerformClickLockedItem( AspectButton button )
		{
			LockedItemReaction._(
									i=>i.Click(this,button),
									( )=>Unlock(button)
							 );
		}

		/// <summary>
		/// Does nothing for a button without a link. Otherwise it unlocks the id in LockUnlockItems
		/// and clears the button's lock flag.
		/// </summary>
		public void Unlock( AspectButton button )
		{
			if( button.Link!=null )
			{
				AvatarAspect.LockUnlockItems._( i=>i.Unlock( (DornetroId) button.Link.Id ) );
				UnlockButton( button );
			}
		}

		private void UnlockButton( AspectButton button )
		{
			button.Locked					=false;
		}

		public ProgressRequest	ProgressRequest { get; protected set; }

		private IEnumerator ClickCoroutine( AspectButton button )
		{
			ProgressRequest._( i=>i.Show=true );
			// Waits one frame so the progress indicator can appear before the click's work runs.
			yield return null;
			try
			{
				ClickImmediate( button );
			}
			catch( Exception ex )
			{
				// The exception is logged rather than thrown, so the steps below still reset
				// coroutineClick and hide the indicator.
				Debug.LogException( ex );
			}
			// Another click stays blocked for 0.1 s after the work finishes.
			yield return new WaitForSeconds( 0.1f );
			coroutineClick					=null;
			ProgressRequest._( i=>i.Show=false );
		}

		public void Click( AspectButton button )
		{
			if( coroutineClick!=null )
			{
				return;
			}
			coroutineClick					=StartCoroutine( ClickCoroutine( button ) );
		}

		public void ClickImmediate( AspectButton button )
		{
			// Priority: a locked button only triggers the locked reaction, then actions run, and
			// only then are plain links equipped.
			if( button.Locked )
			{
				PerformClickLockedItem( button );
			}
			else if( !string.IsNullOrEmpty( button.Action ) )
			{
				ExecuteAction( button );
			}
			else if( button.Link!=null )
			{
				// A link is applied only if its id isn't already among the worn models; equipped
				// marks refresh either way.
				if( AvatarAspect.Aspect.Models.All( i=>i.Id!=button.Link.Id ) )
				{
					AvatarAspect.Apply(button.Link);
					OnEquip( );
				}
				UpdateEquippedStates( );
			}
		}

		public void UpdateEquippedStates( )
		{
			// The aspect stays null until Start's deferred setup runs, so no marking happens
			// before then.
			if( AvatarAspect.Aspect==null )
			{
				return;
			}
			foreach( var i in Buttons )
			{
				// A button is marked equipped when its link id appears among the worn models' ids.
				i.Equipped					=i.Link!=null&&AvatarAspect.Aspect.Models.Select( j=>j.Id ).Contains( i.Link.Id );
			}
		}

		public bool SelectEquippedButton( )
		{
			foreach( var i in Buttons )
			{
				// The first equipped button in child order is selected.
				if( i.Equipped )
				{
					Select( i );
					return				true;
				}
			}
			return						false;
		}

		private IEnumerator ScrollTo( AspectButton b )
		{
			// Waits to the end of the frame, then scrolls only if the button still exists, since a
			// refresh may have replaced it. Scrolling needs a ScrollRectEnsureVisible on the
			// parent.
			yield return new WaitForEndOfFrame( );
			if( Array.Exists( Buttons, i=>i==b ) )
			{
				transform.parent._( p=>p.Apply<ScrollRectEnsureVisible>( i=>i.ScrollTo( b.GetComponent<RectTransform>( ) ) ) );
			}
			coroutineScrollTo			=null;
		}

		public void Select( AspectButton button )
		{
			// Buttons that aren't current children are ignored, so neither selection nor scrolling
			// happens for them.
			if( Array.Exists( Buttons, i=>i==button ) )
			{
				EventSystem.current.SetSelectedGameObject(button.gameObject);
				coroutineScrollTo		=StartCoroutine( ScrollTo( button ) );
			}
		}

		public void Deselect( )
		{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}
}
