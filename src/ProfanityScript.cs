/*
 * Downloads a semicolon-separated word list on Start into a static list and offers a static filter
 * that masks listed words with asterisks. The list fills only when the request finishes; until
 * then CleanRudeness returns the text lowercased but unmasked.
 */
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProfanityScript : MonoBehaviour {
	
	private static ArrayList pBadWords;
	
	// Use this for initialization
	void Start () {
		pBadWords = new ArrayList();
		GetWords();
	}
	
	private void GetWords() {
		
		WWWForm pForm = new WWWForm();
		pForm.AddField( "action","profanity" );
		
		StartCoroutine( Handle( new WWW("http://www.wordlist-host.example/includes/profanity.php" , pForm) ) );
		
		
		
	}
	
	private IEnumerator Handle( WWW nWWW ) {
		yield return nWWW;
		
		// Each piece between semicolons becomes one entry, in order.
		string[] pRude = nWWW.text.Split(';');
				
		for( int i = 0; i <= ( pRude.Length - 1 ); i ++ ){
			
			pBadWords.Add( pRude[i] );
			
		}
		
		
		nWWW.Dispose(); 
	}
	
	public static string CleanRudeness( string nText ){
		// Matching is done on a lowercased copy, so the returned text is always lowercase.
		string pString = nText.ToLower();
		for (int i = 0; i <= pBadWords.Count - 1; i ++){
			string pCheck = (string)pBadWords[i];
			// Only the first occurrence of each word is masked, including inside longer words;
			// with "ab" listed, "ab ab" becomes "** ab".
			if ( pString.IndexOf( pCheck ) >= 0 ) {
				int pIndex = pString.IndexOf( pCheck );
				pString = pString.Remove( pIndex, pCheck.Length );
				string pRep = string.Empty;
				for ( int j = 0; j <= pCheck.Length - 1; j ++ ){
					pRep += "*";
				}
				pString = pString.Insert( pIndex, pRep );
			}
		}
		return pString;
	}
	
	
}
