/*
 * Loads a file's bytes by trying, in order, an in-memory dictionary, then a disc file named from
 * the downloader's id and the file id, then a download from the URL, and passes the bytes to a
 * callback. An optional server-side hash is compared with the lowercase hex MD5 of the bytes. On a
 * mismatch the cached or disc copy is dropped and the method calls itself again, which falls
 * through to the next source. Downloaded bytes are cached in memory on request and written to disc
 * on a background thread, after which the saved callback gets the full path. An extension method
 * computes the same MD5 string for any byte array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UniRx;

namespace WelraNo.Backend
{
    public class Downloader
    {
        /// <summary>
        /// Prefix for every disc file name: file id "a" under downloader id "x" is stored as "x_a".
        /// </summary>
        public readonly string id = "";

        /// <summary>
        /// In-memory copies keyed by file id, filled only when cacheFile is true and emptied by
        /// FlushCache.
        /// </summary>
        Dictionary<string, byte[]> bytesCache = new Dictionary<string, byte[]>();

        HashSet<string> writingToDiscFileIdLock = new HashSet<string>();

        public Downloader( string id ) { this.id = id; }

        /// <summary>
        /// A null or empty id replaces the whole cache with a new empty dictionary; otherwise only
        /// that entry is removed, and an unknown id does nothing.
        /// </summary>
        public void FlushCache( string fileId=null )
        {
            if ( string.IsNullOrEmpty( fileId ) )
            {
                bytesCache = new Dictionary<string, byte[]>();
            }
            else
            {
                if ( bytesCache.ContainsKey( fileId ) )
                {
                    bytesCache.Remove( fileId );
                }
            }
        }

        /// <summary>
        /// Returns the subscription of the step it started, which the caller can dispose to stop
        /// it, or null on invalid input.
        /// </summary>
        public System.IDisposable LoadBytesFromDiscOrDownload( string fileId, string url, Action<byte[]> result, Action<float> progress = null, string serverSideHash = null, bool cacheFile = true, bool forceDownload = false, bool saveToDisc=true,Action<string> saved=null )
        {
            System.IDisposable subscription = null;

            // A missing file id or URL ends the call at once: progress reports complete and result
            // gets null, so callers are not left waiting.
            if ( string.IsNullOrEmpty( fileId ) || string.IsNullOrEmpty( url ) )
            {
                if ( Foriero.debug )
                {
                    Debug.LogError( "LoadBytesFromDiscOrDownload FileId : " + id + "_" + fileId + " URL : " + (url ?? "NULL") );
                }

                progress?.Invoke( 1.0f );
                result?.Invoke( null );
                return subscription;
            }

            if ( bytesCache.ContainsKey( fileId ) )
            {
                byte[] bytes = bytesCache[ fileId ];

                // The hash check runs through Observable.Start and its answer comes back through
                // ObserveOnMainThread, so progress and result are called on the main thread.
                subscription = UniRx.Observable.Start( () => {
                    // When no hash is given, the cached bytes count as a match.
                    return string.IsNullOrEmpty( serverSideHash ) || serverSideHash == MD5(bytes);
                } ).ObserveOnMainThread().Subscribe( same => 
                {
                    if ( same )
                    {
                        progress?.Invoke( 1.0f );
                        result?.Invoke( bytes );
                    }
                    else
                    {
                        // The entry is removed before the recursive call, so that call goes to the
                        // disc or download branch instead of looping on the same stale bytes.
                        bytesCache.Remove( fileId );
                        LoadBytesFromDiscOrDownload( fileId, url, result, progress, serverSideHash, cacheFile, forceDownload, saveToDisc, saved );
                    }
                } );
            }
            else if( UnifiedIO.File.Exists( id + "_" + fileId ) && ( !forceDownload ) )
            {
                // This branch is skipped when forceDownload is true, even if the file exists;
                // reading and hashing run off the main thread.
                subscription = UniRx.Observable.Start( () =>
                {
                    lock( writingToDiscFileIdLock )
                    {
                        writingToDiscFileIdLock.Add( fileId );
                    }

                    byte[] loadedBytes = UnifiedIO.File.ReadBytes( id + "_" + fileId, 0, 0 );

                    if ( ( !string.IsNullOrEmpty( serverSideHash ) ) && ( serverSideHash != MD5( loadedBytes ) ) )
                    {
                        // A disc copy that fails the hash is deleted and null is returned, so the
                        // recursive call below finds no file and downloads.
                        UnifiedIO.File.Delete( id + "_" + fileId );
                        loadedBytes = null;
                    }

                    lock( writingToDiscFileIdLock )
                    {
                        writingToDiscFileIdLock.Remove( fileId );
                    }

                    return loadedBytes;

                } ).ObserveOnMainThread().Subscribe( loadedBytes =>
                {
                    if ( loadedBytes == null )
                    {
                        LoadBytesFromDiscOrDownload( fileId, url, result, progress, serverSideHash, cacheFile, forceDownload, saveToDisc, saved );
                    }
                    else
                    {
                        if ( cacheFile ) { bytesCache[ fileId ] = loadedBytes; }

                        progress?.Invoke( 1.0f );

                        result?.Invoke( loadedBytes );

                        // For disc loads, saved receives the full path of the existing file.
                        saved?.Invoke( UnifiedIO.SystemIO.Internal.Path.GetFullPath( id + "_" + fileId ) );
                    }
                } );
            }
            else
            {
                // The notifier forwards download progress fractions to the optional progress
                // callback.
                var notifier = new UniRx.ScheduledNotifier<float>(); notifier.Subscribe( x => progress?.Invoke( x ) );
                // On error the exception is logged and result gets null, but progress is not
                // reported as complete.
                subscription = UniRx.ObservableWWW.GetAndGetBytes( url, null, notifier ).Subscribe(downloadedBytes => 
                {
                    if ( cacheFile ) { bytesCache[ fileId ] = downloadedBytes; }

                    // Result is delivered before the disc write starts, so saved fires later, once
                    // WriteBytes has finished.
                    result?.Invoke( downloadedBytes );

                    if ( saveToDisc )
                    {
                        UniRx.Observable.Start( () =>
                        {
                            lock( writingToDiscFileIdLock )
                            {
                                writingToDiscFileIdLock.Add( fileId );
                            }

                            UnifiedIO.File.WriteBytes( id + "_" + fileId, downloadedBytes );

                            lock ( writingToDiscFileIdLock )
                            {
                                writingToDiscFileIdLock.Remove( fileId );
                            }

                        } ).Subscribe( _ => {
                            // This subscription has no ObserveOnMainThread, so saved may run on a
                            // background thread.
                            saved?.Invoke( UnifiedIO.SystemIO.Internal.Path.GetFullPath( id + "_" + fileId ) );
                        } );                        
                    }
                }, ex => { Debug.LogException( ex ); result?.Invoke( null ); } );
            }

            return subscription;
        }

        /// <summary>
        /// Hashes with MD5 and formats each byte as two uppercase hex digits, then lowercases the
        /// whole string. For example, byte 0xAB becomes "AB" and then "ab", and the 16 hash bytes
        /// give a 32-character string that can be compared with serverSideHash.
        /// </summary>
        public string MD5( byte[] inputBytes )
        {
            byte[] hashBytes;

            using ( var md5 = System.Security.Cryptography.MD5.Create() )
            {
                hashBytes = md5.ComputeHash( inputBytes );
            }

            var sb = new System.Text.StringBuilder();

            for ( int i = 0; i < hashBytes.Length; i++ )
            {
                sb.Append( hashBytes[ i ].ToString( "X2" ) );
            }

            return sb.ToString().ToLowerInvariant();     
        }
    }

    public static class BackendExtensions
    {
        /// <summary>
        /// Performs the same computation as Downloader.MD5, available as an extension on any byte
        /// array.
        /// </summary>
        public static string MD5( this byte[] inputBytes )
        {
            byte[] hashBytes;

            using ( var md5 = System.Security.Cryptography.MD5.Create() )
            {
                hashBytes = md5.ComputeHash( inputBytes );
            }

            var sb = new System.Text.StringBuilder();

            for ( int i = 0; i < hashBytes.Length; i++ )
            {
                sb.Append( hashBytes[ i ].ToString( "X2" ) );
            }

            return sb.ToString().ToLowerInvariant();     
        }        
    }

}
