/*
 * After the camera renders, and only while a touch is down, copies the whole screen into an RGB
 * texture and writes it as a PNG to one fixed file under persistentDataPath, replacing the last
 * one. It then reports that folder through goodyScript.Feedback. This repeats on every rendered
 * frame that a finger stays on the screen.
 */
using System.IO;
using System.Collections;
using PhotonHashtable = ExitGames.Client.Photon.Hashtable;
using UnityEngine;

public class ScreenshotScript : MonoBehaviour {

	int screenshotCount;
	
	void OnPostRender () {
		if ( Input.touches.Length > 0 ) {
				var width = Screen.width;
				var height = Screen.height;
				var tex = new Texture2D( width, height, TextureFormat.RGB24, false );
		//Put pixels from screen into the tex texture
				tex.ReadPixels( new Rect(0, 0, width, height), 0, 0 );
				tex.Apply();

				byte[] bytes = tex.EncodeToPNG();
				Object.Destroy( tex );
				File.WriteAllBytes( (Application.persistentDataPath+"/russiasarmy.png"), bytes );
				goodyScript.Feedback("Click "+Application.persistentDataPath);
	   }
	}
}
