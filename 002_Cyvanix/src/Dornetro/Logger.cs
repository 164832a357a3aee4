/*
 * Shows log messages on screen as Text copies of a prefab under LogPanel, keeping only the three
 * newest. Clear destroys them all, and ToggleVisible shows or hides LogView.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
namespace Cyvanix.Dornetro
{
    public class Logger : MonoBehaviour {
    public RectTransform LogView ;

    public RectTransform LogPanel ;

    public Text LogTextPrefab ;

    private readonly List < Text > logTexts = new List < Text > ( ) ;

    public void ToggleVisible ( )
            {
                LogView . _ ( i => { i . gameObject . SetActive ( ! i . gameObject . activeSelf ) ; } ) ; }

    public void Clear ( )
            {
                logTexts . ForEach ( i => { Destroy ( i . gameObject ) ; } ) ;
                logTexts . Clear ( ) ; }

    public void LogException ( Exception exception )
            {
                Log ( exception . Message ) ; }

    public void Log ( object value )
            {
                // String.Format turns a null value into an empty message.
                Log ( string . Format ( "{0}" , value ) ) ; }

    public void Log ( string message )
            {
                LogPanel . _ ( i =>
            {
                var text = Instantiate ( LogTextPrefab ) ;
                text . transform . SetParent ( LogPanel ) ;
                text . transform . localScale = Vector3 . one ;
                text . text = message ;
                // Trimming before the add keeps the count at three, so the fourth message removes
                // the first.
                if ( logTexts . Count >= 3 )
                {
                    // Detaching first takes the old line out of the layout at once, because
                    // Destroy only takes effect at the end of the frame.
                    logTexts [ 0 ] . transform . SetParent ( null ) ;
                    Destroy ( logTexts [ 0 ] . gameObject ) ;
                    logTexts . RemoveAt ( 0 ) ;
                } ;
                logTexts . Add ( text ) ;
            } ) ; }
}
}
