/*
 * Fills a Text component with a caption built from a media item's title and artist. The item is
 * either the player's current item or the Item field. Awake renders once and then subscribes
 * Refresh to the player's CaptionChanged, and the Player setter moves that subscription from the
 * old player to the new one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
namespace Cyvanix.Dornetro
{
[ RequireComponent ( typeof ( Text ) ) ]
public class CaptionPanel : MonoBehaviour {
    public UniversalMediaPlayer player ;

    public IMediaItem Item ;

    private Text text ;

    public string Default = "Title / Artist" ;

    public string Format = "{0} / {1}" ;

    public bool ShowCurrentItem ;

    /// <summary>
    /// Unsubscribing before the swap stops the old player from refreshing this panel once it has
    /// been replaced.
    /// </summary>
    public UniversalMediaPlayer Player { get { return player ; }
                                         set {
                                                player . _ ( i => i . CaptionChanged -= Refresh ) ;
                                                player = value ;
                                                player . _ ( i => i . CaptionChanged += Refresh ) ;
                                                } }

    void Awake ( )
            {
                text = GetComponent < Text > ( ) ; Refresh ( ) ; player . _ ( i => i . CaptionChanged += Refresh ) ; }

    void OnDestroy ( )
            {
                player . _ ( i => i . CaptionChanged -= Refresh ) ; }

    public string FormatCaption ( )
            {
                try
                {
                    var item = ShowCurrentItem ?
                               Player . _ ( i => i . CurrentItem , null ) :
                               Item ;
                    // With the default Format, an item titled A by artist B gives "A / B", and no
                    // item gives Default.
                    return
                    item != null ?
                    string . Format ( Format , item . Title , item . Artist ) :
                    Default ;
                } catch ( Exception e )
                {
                    // Any failure, such as a Format string that refers to an index above 1, is
                    // logged and Default is shown instead.
                    Debug . Log ( e ) ;
                    return Default ;
                } }

    public void Refresh ( )
            {
                text . text = FormatCaption ( ) ; }
}
}
