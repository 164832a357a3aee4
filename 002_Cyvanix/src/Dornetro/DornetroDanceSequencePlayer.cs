/*
 * Plays an animation sequence by driving the document's clock by hand. While Alive with a sequence
 * set, Update freezes the document's local time scale at 0, advances Time by frame time multiplied
 * by Speed, and pushes that time into the document and a slider. Otherwise the document runs on
 * its own at Speed. StartSequence hands the sequence to the document, and SetTimeByUI lets outside
 * input move Time.
 */
using UnityEngine;
using UnityEngine.UI;
namespace Cyvanix.Dornetro
{
    [ RequireComponent ( typeof ( DornetroDocument ) , typeof ( DornetroAutomaton ) ) ]
    public class DornetroDanceSequencePlayer : MonoBehaviour {
    [ SerializeField ] private bool alive ;



    public bool Loop ;

    public float Speed = 1 ;

    public bool StopAutomatonWhenSequenceStarts = true ;

    public Slider Slider ;

    /// <summary>
    /// This is set only while Update writes the slider, so a SetTimeByUI call made during that
    /// write is ignored instead of being fed back into Time.
    /// </summary>
    private bool timeChangedByPlayer ;

    public bool Alive { get { return alive ; } set { alive = value ;
                Slider . _ ( i => i . gameObject . SetActive ( value ) ) ; } }

    public float Time { get ; set ; }

    public DornetroAutomaton DornetroAutomaton { get ; protected set ; }

    public Document AnimationsDocument { get ; protected set ; }

    public AnimationSequence Sequence { get ; protected set ; }

    public DornetroDocument DornetroDocument { get ; protected set ; }

    void Start ( )
            {
                DornetroDocument = GetComponent < DornetroDocument > ( ) ;
                DornetroAutomaton = GetComponent < DornetroAutomaton > ( ) ; }

    void Update ( )
            {
                if ( Alive && Sequence != null )
                {
                    // At Speed 2 and a 0.016 s frame, Time grows by 0.032.
                    var delta = UnityEngine . Time . deltaTime * Speed ;
                    Time += delta ;
                    if ( Time >= Sequence . Duration )
                    {
                        // Looping restarts at 0 and drops the overshoot; otherwise Time stays
                        // clamped at the end of the sequence.
                        if ( Loop )
                        Time = 0 ;
                        else
                        Time = Sequence . Duration ;
                    }
                    DornetroDocument . SetLocalTimeScale ( 0 ) ;
                    DornetroDocument . SetAnimationTime ( Time ) ;
                    Slider . _ ( i =>
                {
                    if ( Alive )
                    {
                        timeChangedByPlayer = true ;
                        i . maxValue = Sequence . Duration ;
                        i . value = Time ;
                        timeChangedByPlayer = false ;
                    }
                } ) ;
                }
                else
                {
                    DornetroDocument . SetLocalTimeScale ( Speed ) ;
                } }

    public void StartSequence ( AnimationSequence sequence , Document animationsDocument , float? time = null )
            {
                // With this option off, the sequence and time are only stored, and Alive and
                // ContinueSequence must be set and called separately.
                if ( StopAutomatonWhenSequenceStarts )
                {
                    DornetroAutomaton . SetAlive ( false ) ;
                    Alive = true ;
                }
                // A null time keeps the current Time.
                time . _ ( t => Time = t . Value ) ;
                Sequence = sequence ;
                AnimationsDocument = animationsDocument ;
                if ( StopAutomatonWhenSequenceStarts )
                {
                    ContinueSequence ( ) ;
                } }

    public void ContinueSequence ( )
            {
                if ( Sequence != null )
                DornetroDocument . SetSequence ( Sequence , AnimationsDocument ) ; }

    public void SetTimeByUI ( float time )
            {
                if ( !timeChangedByPlayer )
                Time = time ; }
}
}
