/*
 * Makes a button's interactable state follow the media player's preprocessing flag. Start
 * subscribes Refresh to PreprocessChanged and runs it once, and OnDestroy removes that
 * subscription. Pointer clicks reach Click only while the button is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
namespace Cyvanix.Dornetro
{
    [ RequireComponent ( typeof ( Button ) ) ]
    public class AvatarOpenButton: MonoBehaviour , IPointerClickHandler
{
public UniversalMediaPlayer Player ;

public Button Button { get ; protected set ; }

/// <summary>
/// The button always ends active, and it is disabled whenever Player.PreprocessingToPlay is true.
/// </summary>
void Refresh ( )
            {
                Button . gameObject . SetActive ( false ) ;
Button . interactable = ! Player . PreprocessingToPlay ;
Button . gameObject . SetActive ( true ) ; }

void Start ( )
            {
                Button = GetComponent < Button > ( ) ;
Player . PreprocessChanged += Refresh ;
                Refresh ( ) ; }

void OnDestroy ( )
            {
                Player . PreprocessChanged -= Refresh ; }

public void Click ( )
            {
            }

public void OnPointerClick ( PointerEventData eventData )
            {
                if ( Button . _ ( i => i . interactable , true ) )
                {
                    Click ( ) ;
                } }
}
}
