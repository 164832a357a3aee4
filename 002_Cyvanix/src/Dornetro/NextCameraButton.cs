/*
 * Asks the camera animation generator for its next stroke when clicked, and the button is
 * interactable only while the synchronizer is in its Content section. Start subscribes to
 * SectionChanged and evaluates once, OnDestroy unsubscribes, and pointer clicks reach Click only
 * while the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Cyvanix.Dornetro
{
    [ RequireComponent ( typeof ( Button ) ) ]
    public class NextCameraButton : MonoBehaviour , IPointerClickHandler
{
public DanceOnMediaSynchronizer SectionProvider ;

public DornetroDanceCameraAnimationGenerator CameraAnimationGenerator ;

public Button Button { get ; protected set ; }

void Refresh ( )
            {
                // The button always ends active, and only interactable depends on the section.
                Button . gameObject . SetActive ( false ) ;
Button . interactable = SectionProvider . _ ( i => i . Section == DanceOnMediaSynchronizer . MediaTrackSection . Content , true ) ;
Button . gameObject . SetActive ( true ) ; }

void Start ( )
            {
                Button = GetComponent < Button > ( ) ;
SectionProvider . _ ( i => i . SectionChanged += Refresh ) ;
                Refresh ( ) ; }

void OnDestroy ( )
            {
                SectionProvider . _ ( i => i . SectionChanged -= Refresh ) ; }

public void Click ( )
            {
                CameraAnimationGenerator . _ ( i => i . NextStroke ( ) ) ; }

public void OnPointerClick ( PointerEventData eventData )
            {
                if ( Button . _ ( i => i . interactable , true ) )
                {
                    Click ( ) ;
                } }
}
}
