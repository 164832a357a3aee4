/*
 * Shows the Indicator object until the target document has raised DocumentUpdated and the target
 * automaton has raised AnimationLoaded, then hides it. A target left unset counts as already done.
 */
using System;
using Object = UnityEngine.Object;
using UnityEngine;
using UnityEngine.UI;
namespace Cyvanix.Dornetro
{
    public class DornetroProgressIndicator : MonoBehaviour {
        public bool IndicatesOnAwake = true ;
    public DornetroDocument TargetDocument ;

    public DornetroAutomaton TargetAutomaton ;

    public GameObject Indicator ;

    /// <summary>
    /// Both flags only ever become true, so once the indicator is hidden this class never shows it
    /// again.
    /// </summary>
    private bool documentUpdated ;

    private bool animationLoaded ;

    void Awake ( )
            {
                if ( IndicatesOnAwake )
                Indicator . _ ( i => { i . SetActive ( true ) ; } ) ;
                if ( TargetDocument != null )
                TargetDocument . DocumentUpdated += DocumentUpdated ;
                else
                documentUpdated = true ;
                if ( TargetAutomaton != null )
                TargetAutomaton . AnimationLoaded += AnimationLoaded ;
                else
                animationLoaded = true ; }

    void OnDestroy ( )
            {
                if ( TargetDocument != null )
                TargetDocument . DocumentUpdated -= DocumentUpdated ;
                if ( TargetAutomaton != null )
                TargetAutomaton . AnimationLoaded -= AnimationLoaded ; }

    void DocumentUpdated ( )
            {
                documentUpdated = true ;
                Refresh ( ) ; }

    void AnimationLoaded ( DornetroAutomaton automaton )
            {
                animationLoaded = true ;
                Refresh ( ) ; }

    void Refresh ( )
            {
                // Whichever event arrives second hides the indicator; the first one only records
                // its flag.
                if ( documentUpdated && animationLoaded )
                Indicator . _ ( i => { i . SetActive ( false ) ; } ) ; }
}
}
