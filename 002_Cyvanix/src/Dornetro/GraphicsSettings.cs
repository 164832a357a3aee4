/*
 * Saves and restores the on/off states of chosen components through PlayerPrefs. Start loads each
 * entry's Enabled from its stored key, falling back to the value already set, and Apply then
 * pushes the states to the components and their toggles. CaptureAndSave works the other way,
 * reading the components' enabled flags back and writing them out.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
namespace Cyvanix.Dornetro
{
    public class GraphicsSettings : MonoBehaviour {
    public string KeyPrefix = nameof ( GraphicsSettings ) ;

    public bool Logging ;

    public List < BooleanGraphicsSettings > Settings ;
    /// <summary>
    /// Guards CaptureAndSave, so calls that arrive before the first Apply cannot overwrite stored
    /// values with the components' startup states.
    /// </summary>
    private bool applied ;

    void Start ( )
            {
                Load ( ) ;
                Apply ( ) ; }

    public void Load ( )
            {
                foreach ( var setting in Settings )
                {
 setting . Enabled = Get ( setting . KeySuffix , setting . Enabled ) ;
 } }

    public void Save ( )
            {
                foreach ( var setting in Settings )
                {
                Set ( setting . KeySuffix , setting . Enabled ) ;
                }
                // Flushes all keys written by the loop to disk in one call.
                PlayerPrefs . Save ( ) ; }

    public bool? Get ( SettingToggle toggle )
            {
                // The first entry with this toggle wins, and null means no entry uses it.
                var setting = Settings . FirstOrDefault ( i => i . Toggle == toggle ) ;
                if ( setting == null )
                {
                    Debug . LogWarningFormat ( "toggle {0}: settings is {1}" , toggle . name , setting != null ? "found" : "not found" ) ;
                    return null ;
                }
                return setting . Enabled ; }

    public void CaptureAndSave ( SettingToggle toggle )
            {
                CaptureAndSave ( ) ; }

    public void CaptureAndSave ( )
            {
                if ( applied )
                {
                    Log ( ) ;
                    Capture ( ) ;
                    Save ( ) ;
                } }

    public void Capture ( )
            {
                foreach ( var setting in Settings )
                {
                 setting . Component . _ ( i => setting . Enabled = i . enabled ) ;
                } }

    public void Log ( string title = null )
            {
                if ( !Logging ) return ;
                title . _ ( i => Debug . Log ( i ) ) ;
foreach ( var setting in Settings )
{
      setting . Component . _ ( i => Debug . LogFormat ( "{0}.{1}: {2}" , KeyPrefix , setting . KeySuffix , setting . Enabled ) ) ;
 } }

    public void Apply ( )
            {
                Log ( ) ;
                foreach ( var setting in Settings )
                {
 setting . Component . _ ( i => i . enabled = setting . Enabled ) ;
 setting . Toggle . _ ( i => i . UpdateValue ( setting . Enabled ) ) ;
 }
                applied = true ; }

    private bool Get ( string keySuffix , bool defaultValue )
            {
                // With the default prefix and suffix Shadows, the key is
                // "GraphicsSettings.Shadows". Values are stored as 1 or 0, any nonzero value reads
                // as true, and a missing key returns defaultValue.
                return ( PlayerPrefs . GetInt ( KeyPrefix + "." + keySuffix , defaultValue ? 1 : 0 ) != 0 ) ; }

    private void Set ( string keySuffix , bool value )
            {
                 PlayerPrefs . SetInt ( KeyPrefix + "." + keySuffix , value ? 1 : 0 ) ; }
}
/// <summary>
/// One saved switch: the stored value under KeySuffix, the component it enables and the toggle that
/// displays it.
/// </summary>
[ Serializable ]
public class BooleanGraphicsSettings {
public string KeySuffix ;

public MonoBehaviour Component ;

public SettingToggle Toggle ;

public bool Enabled ;
}
}
