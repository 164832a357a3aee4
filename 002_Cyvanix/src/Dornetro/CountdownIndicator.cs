/*
 * Plays a list of sprites on an Image, one for each DurationPerSprite seconds, driven by an
 * elapsed time that Update advances every frame. The image is hidden once the total time is
 * reached. Play restarts the clock and returns an Awaiter that reads progress and completion from
 * the same state. Awake leaves the indicator completed and hidden until Play is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace Cyvanix.Dornetro
{
    [ RequireComponent ( typeof ( UnityEngine.UI.Image ) ) ]
    public class CountdownIndicator : MonoBehaviour {
    public bool PlayOnStart ;

    public float DurationPerSprite = 1.0f ;

    public List < Sprite > Sprites ;
    private float elapsedTime ;

    public UnityEngine.UI.Image Image { get ; protected set ; }

    void Awake ( )
            {
                Image = GetComponent < UnityEngine.UI.Image > ( ) ;
                // Infinite elapsed time makes IsCompleted true, so Update does nothing before
                // Play.
                elapsedTime = float . PositiveInfinity ;
                CurrentIndex = Sprites?.Count ?? 0 ;
                Refresh ( ) ;
                Stop ( ) ; }

    void Start ( )
            {
                if ( PlayOnStart )
                {
                    Play ( ) ;
                } }

    void Refresh ( )
            {
                // A non-positive duration selects an index past the end, so no sprite shows and
                // the countdown counts as complete. Otherwise, with 3 sprites at 1 s each, elapsed
                // 1.4 gives index 1, and at 3.0 the index is 3, past the end, so the sprite
                // becomes null.
                if ( DurationPerSprite <= 0.0f )
                CurrentIndex = Sprites?.Count ?? 0 ;
                else
                CurrentIndex = Mathf . FloorToInt ( elapsedTime / DurationPerSprite ) ;
                Image . _ ( i => i . sprite = CurrentSprite ) ; }

    void Update ( )
            {
                if ( IsCompleted )
                {
                    return ;
                }
                elapsedTime += Time . deltaTime ;
                Refresh ( ) ;
                // Checking again after advancing hides the image on the same frame the countdown
                // ends.
                if ( IsCompleted )
                {
                    Stop ( ) ;
                } }

    float TotalDuration
            {
                get
                {
                    return Sprites == null ? 0.0f : DurationPerSprite * Sprites . Count ;
                }
            }

    Sprite CurrentSprite
            {
                get
                {
                    return Sprites != null && CurrentIndex >= 0 && CurrentIndex < Sprites . Count ?
                            Sprites [ CurrentIndex ] :
                            null ;
                }
            }

    public void Stop ( )
            {
                Image . _ ( i => i . enabled = false ) ; }

    public float Progress
            {
                get
                {
                    // An elapsed 1.5 of a 3 s total gives 0.5. The finishing frame can overshoot
                    // slightly above 1, and an empty or missing list reports 1.
                    return Sprites != null && Sprites . Count > 0 ? elapsedTime / TotalDuration : 1.0f ;
                }
            }

    public IMediaAwaiter < bool > Play ( )
            {
                elapsedTime = 0.0f ;
                Refresh ( ) ;
                // An empty sprite list is complete at once, so the image stays hidden.
                if ( !IsCompleted )
                {
                    Image . _ ( i => i . enabled = true ) ;
                }
                return new Awaiter
               {
                   indicator = this
               } ; }

    public int CurrentIndex { get ; set ; }

    public bool IsCompleted { get { return elapsedTime >= TotalDuration ; } }

    public class Awaiter : IMediaAwaiter < bool >
            {
                public CountdownIndicator indicator ;

                public float Progress
                                {
                                    get
                                    {
                                        return indicator . Progress ;
                                    }
                                }

                public bool IsCompleted
                                {
                                    get
                                    {
                                        return indicator . IsCompleted ;
                                    }
                                }

                public bool GetResult ( )
                                {
                                    return IsCompleted ; }

                /// <summary>
                /// This only hides the image; elapsed time keeps advancing in Update until the
                /// countdown completes.
                /// </summary>
                public void Cancel ( )
                                {
                                    indicator . Stop ( ) ; }
            }
}
}
