// Stand-in for UniGifPlayer (UniGif plugin): reads the GIF and shows a texture of its size on the RawImage; frames are not animated.
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UniGifPlayer : MonoBehaviour
{
	public RawImage rawImage;
	public bool useCoroutineGetTexture;

	public IEnumerator SetGifBytesCoroutine(byte[] gifBytes, bool autoPlay)
	{
		if (useCoroutineGetTexture) yield return null;
		Texture2D texture = new Texture2D(2, 2);
		if (!texture.LoadImage(gifBytes))
		{
			Debug.LogError("UniGif: not an image");
			yield break;
		}
		rawImage.texture = texture;
	}

	public IEnumerator SetGifFromUrlCoroutine(string url, bool autoPlay)
	{
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null)
		{
			Debug.LogError("UniGif: " + www.error);
			yield break;
		}
		yield return SetGifBytesCoroutine(www.bytes, autoPlay);
	}
}
