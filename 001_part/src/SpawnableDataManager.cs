/*
 * Downloads, unzips and parses the spawnable catalogue into a list held by a single instance,
 * which static methods read. Awake picks a URL, either from SpawnableDataURL.txt or from
 * FeatureManager, and calls LoadFile. LoadFile remembers that URL and starts the _Load coroutine.
 * _Load polls the request, retries on error or timeout, and passes the unzipped text to
 * LoadFromJson. LoadFromJson rebuilds the list and sets init, which IsInit and Count check.
 * GetItem searches by id or name and returns a copy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON2;

[System.Serializable]
public class SpawnableDataManager : MonoBehaviour
{
    /// <summary>
    /// With 3 retries, a URL gets at most four attempts: the first one plus three retries.
    /// </summary>
    [System.NonSerialized]
    public static int MaxRetries = 3;
    /// <summary>
    /// Seconds to wait for each attempt, measured with Time.time.
    /// </summary>
    [System.NonSerialized]
    public static int RetryDelay = 10;
    public bool loadFromFile;
    
    [System.NonSerialized]
    private static SpawnableDataManager instance;
    private List<SpawnableData> spawnableList;
    private String url = String.Empty;
    private String lastURL;
    private bool init;
    private int retries;
    
    public virtual void Awake() {
        // A later manager destroys its own GameObject, and the first one stays as the instance.
        if( instance )
        {
            LogMgr.Log( "too many SDMs! Go away!" );
            Destroy( gameObject );
        }
        else
        {
            if( loadFromFile )
            {
                // The relative path resolves against the process working directory.
                if( System.IO.File.Exists( "SpawnableDataURL.txt" ) ) {
                    System.IO.StreamReader file = new System.IO.StreamReader( "SpawnableDataURL.txt" );
                    
                    if( file != null ) {
                        url = file.ReadLine();
                        file.Close();
                    }
                }
                else {
                    // Without the file, one is created holding the current url value so that it
                    // can be edited for later runs.
                    System.IO.StreamWriter writer = new System.IO.StreamWriter( "SpawnableDataURL.txt" );
                    
                    if( writer != null ) {
                        writer.WriteLine( url );
                        writer.Close();
                    }
                }
            }
        
            instance = this;
            init = false;
            retries = 0;
            
            // With no URL taken from the file, the FeatureManager setting is used.
            if( url == String.Empty )
                url = FeatureManager.spawnableDataURL;

            LoadFile( url );
        }
    }
        
    public virtual void Init() {
        spawnableList = null;
        GC.Collect();
        
        spawnableList = new List<SpawnableData>();
    }
    
    public virtual void LoadFromJson( String json ) {
    
        Init();
    
        Dictionary<String, System.Object> dictionaryObject = Json.Deserialize( json ) as Dictionary<String, System.Object>;
        int version = int.Parse( dictionaryObject["version"].ToString() );
        List<System.Object> spawnableTypeList = dictionaryObject[ "spawnables" ] as List<System.Object>;
        
        // An empty or missing list returns before init is set, so IsInit keeps its earlier value.
        if( null == spawnableTypeList || spawnableTypeList.Count == 0 ) return;
        
        Dictionary<String, System.Object> item = null;
        
        foreach( System.Object d in spawnableTypeList ) 
        {
            item = d as Dictionary<String, System.Object>;
            
            // Type 0 builds a basic entry and type 1 an OperableData; any other value is skipped
            // without error.
            int type = int.Parse( item[ "type" ].ToString() );
            
            if( type == 0 )
            {
                SpawnableData newSD = new SpawnableData();
                newSD.FromDictionary( item );
                spawnableList.Add( newSD );
            }
            else if( type == 1 )
            {
                OperableData newOD = new OperableData();
                newOD.FromDictionary( item );
                spawnableList.Add( newOD );
            }
        }
        
        init = true;
    }
    
    private IEnumerator _Load( String url ) {

        WWW www = new WWW(url);
        
        float START_TIME = Time.time;  
        bool success = false;
        // Checks once per frame and stops when the request is done or after RetryDelay seconds.
        while (Time.time - START_TIME < RetryDelay) {  
              if (www.isDone) {  
                success = true;  
                break;  
              }  
              yield return null;  
        }  

        
        // The error check comes before the success check, so a request that finished with an error
        // also retries.
        if( String.IsNullOrEmpty( www.error ) == false )
        {
            if( retries < MaxRetries )
            {
                retries++;
                // The retry starts a new coroutine through LoadFile and this one ends; retries is
                // shared across attempts, which caps the total.
                LoadFile( url );
            }
            
            yield break;
        }
        
        if( success == false ) 
        {
            if( retries < MaxRetries )
            {
                retries++;
                LoadFile( url );
            }
            
            yield break;
        }
        
        // The response text is unzipped before JSON parsing.
        String data = CompressUtil.UnZip( www.text );
        
        LoadFromJson( data );
    }
    
    public static bool IsInit() {
        if( instance && instance.init == true )
            return true;
        
        return false;
    }
    
    public static void LoadFile( String url ) {
        if( !instance ) return;
        
        // An empty URL reuses the last one given; a non-empty URL becomes the new last URL.
        if( url == String.Empty )
            url = instance.lastURL;
        else
            instance.lastURL = url;
        
        instance.StartCoroutine( instance._Load( url ) );
    }
    
    public static int Count() {
        if( IsInit() )
            return instance.spawnableList.Count;
            
        return 0;
    }
    
    public static SpawnableData GetItem( int itemID ) {
        // -1 is the id of an unset entry, so it never matches.
        if( -1 == itemID ) return null;
        if( !instance ) return null;

        SpawnableData theItem = null;        
        
        for( int i = 0; i < instance.spawnableList.Count; i++ )
        {
            theItem = instance.spawnableList[i];
            // The first match wins, and a new copy is returned so that changes by the caller don't
            // reach the cached entry.
            if( theItem.id == itemID )
            {
                if( theItem.spawnableType == SpawnableType.Basic )
                    return new SpawnableData( theItem );
                if( theItem.spawnableType == SpawnableType.Operable )
                    return new OperableData( theItem as OperableData );
            }
        }
        
        return null;
    }
    
    public static SpawnableData GetItem( String name ) {
        if( String.Empty == name ) return null;
        if( !instance ) return null;

        SpawnableData theItem = null;        
        
        for( int i = 0; i < instance.spawnableList.Count; i++ )
        {
            theItem = instance.spawnableList[i];
            if( theItem.name == name )
            {
                if( theItem.spawnableType == SpawnableType.Basic )
                    return new SpawnableData( theItem );
                if( theItem.spawnableType == SpawnableType.Operable )
                    return new OperableData( theItem as OperableData );
            }
        }
        
        return null;
    }
}
