using UnityEngine;
namespace Cyvanix.Dornetro
{
    /// <summary>
    /// Switches the avatar between Dress mode, where its mover is enabled, and Dance mode, where
    /// the mover is disabled and the avatar is put back at its local origin with no rotation.
    /// </summary>
    public class DanceAndMusicModeController : MonoBehaviour {
    private DanceAndMusicMode mode ;

    public DornetroMover AvatarMover ;

    public DanceAndMusicMode ModeOnStart = DanceAndMusicMode . Dance ;

    public DanceAndMusicMode Mode { get { return mode ; }
                                    // Refresh runs only on an actual change, so assigning the mode
                                    // already held does nothing. Values other than Dance and Dress
                                    // change nothing.
                                    set { if ( mode != value )
                                          { mode = value ; Refresh ( ) ; } } }

    void Start ( )
            {
                Mode = ModeOnStart ; }

    void Refresh ( )
            {
                switch ( mode )
                {
case DanceAndMusicMode . Dance :
GoToDance ( ) ; break ;
case DanceAndMusicMode . Dress :
GoToDress ( ) ; break ;
} }

public void GoToDress ( )
            {
                AvatarMover . _ ( i => i . enabled = true ) ;
 }

public void GoToDance ( )
            {
                AvatarMover . _ ( i => i . enabled = false ) ;
                AvatarMover . _ ( i =>
          {
              i . gameObject . transform . localPosition = Vector3 . zero ;
              i . gameObject . transform . localRotation = Quaternion . identity ;
          } ) ; }
}
}
