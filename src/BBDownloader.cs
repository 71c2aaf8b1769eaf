using UnityEngine;
using System;
using System.Collections;

public class BBDownloader {

	// seconds
	public const int defaultTimeout = 60;

	public static Coroutine download( MonoBehaviour owner , string url , Action<string, WWW> success , Action<string, string> error , string id , Action<float> progress = null , int timeout = defaultTimeout ) {
		return owner.StartCoroutine( doDownload( url , success , error , id , progress , timeout ) );
	}

	public static IEnumerator doDownload( string url , Action<string, WWW> success , Action<string, string> error , string id , Action<float> progress = null , int timeout = defaultTimeout ) {

		WWW www = new WWW( url );
		float start = Time.realtimeSinceStartup;

		while( !www.isDone ) {
			if( Time.realtimeSinceStartup - start > timeout ) {
				www.Dispose();
				if( error != null )
					error( id , "Request timeout" );
				yield break;
			}
			if( progress != null )
				progress( www.progress );
			yield return null;
		}

		if( progress != null )
			progress( 1f );

		if( !string.IsNullOrEmpty( www.error ) ) {
			if( error != null )
				error( id , www.error );
		}
		else if( success != null )
			success( id , www );
	}
}
