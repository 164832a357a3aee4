/*
 * Keeps this avatar's aspect in step with a leader avatar. Refresh copies the leader's gender,
 * replaces the model list with registrar items that match that gender and the keyword filters, and
 * applies the result. It runs once the registrar has awoken, on each enable when RefreshOnEnable
 * is set, and whenever the leader's document updates.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace Cyvanix.Dornetro
{
    [ RequireComponent ( typeof ( DornetroAvatarAspect ) ) ]
    public class DornetroAvatarAspectFollower : MonoBehaviour {
    public DornetroAvatarAspect Leader ;

    public bool FollowsGender = true ;

    public bool RefreshOnEnable = true ;

    public bool RefreshOnlyOnGenderMismatched ;

    public int MaximumSelectedItemsOnRefresh = 1 ;

    public string [] IncludingMachineKeywords ;

    public string [] ExcludingMachineKeywords = { "obsolete" } ;

    public DornetroAvatarAspect AvatarAspect { get ; protected set ; }

    void Start ( )
            {
                AvatarAspect = GetComponent < DornetroAvatarAspect > ( ) ;
                Leader . _ ( i => { i . DornetroDocument . _ ( d => d . DocumentUpdated += LeaderDocumentUpdated ) ; } ) ;
                AvatarAspect . Registrar . DoAfterAwoke ( Refresh ) ; }

    /// <summary>
    /// The first enable comes before Start, when AvatarAspect has not yet been assigned.
    /// </summary>
    void OnEnable ( )
            {
                if ( RefreshOnEnable )
                Refresh ( ) ; }

    void OnDestroy ( )
            {
                Leader . _ ( i => { i . DornetroDocument . _ ( d => d . DocumentUpdated -= LeaderDocumentUpdated ) ; } ) ; }

    void LeaderDocumentUpdated ( )
            {
                // With RefreshOnlyOnGenderMismatched off, every leader update refreshes; with it
                // on, only updates that leave the two genders different do.
                AvatarAspect . _ ( i => { if ( !RefreshOnlyOnGenderMismatched || GenderMismatched ) Refresh ( ) ; } ) ; }

    public bool GenderMismatched { get { return !( AvatarAspect . _ ( i => i . Gender , default ( Gender ) ) == Leader . _ ( i => i . Gender , default ( Gender ) ) ) ; } }

    void Refresh ( )
            {
                AvatarAspect . _ ( i =>
            {
                // A missing aspect is created with the avatar's current gender and an empty model
                // list.
                if ( i . Aspect == null )
                i . Aspect = new AvatarAspect ( ) { Gender = i . Gender , Models = new List < DocumentLink > ( ) } ;
                if ( FollowsGender )
                Leader . _ ( l => { i . Gender = i . Aspect . Gender = l . Gender ; } ) ;
                // Only the first MaximumSelectedItemsOnRefresh matches are passed on, so the
                // default of 1 keeps just the first match.
                AspectHelper . Change (
i . Aspect . Models ,
Searcher . Matches (
 AvatarAspect . Registrar . Get ( ) . Items ,
 i . Gender ,
 IncludingMachineKeywords ,
 ExcludingMachineKeywords ,
 true
) . Take ( MaximumSelectedItemsOnRefresh ) . ToList ( )
) ;
                i . Apply ( ) ;
            } ) ; }
}
}
