/*
 * Fills avatar and chat images from urls and caches each file under persistentDataPath/ImageCache,
 * with a name built from the url's hash code. SetAsyncImage targets a CircleImage, either a named
 * scene object or an icon_url child under listParent. For it, "male" and "female" use stock
 * sprites, a cached file is read back, and otherwise the default sprite shows while DownloadImage
 * fetches, saves and applies the image. SetAsyncImageCommon does the same for a RawImage: it runs
 * its coroutines on the net manager and hands gif files to a UniGifPlayer. Targets are looked up
 * again after each load because they may be gone by then.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ixteria
{   
    /// <summary>
    /// Loads UI images asynchronously, caching downloaded images on disk.
    /// </summary>
    public class AsyncImageDownload : MonoBehaviour
    {
        public GameObject listParent;
        public Texture2D maskTexture;

        private string path = string.Empty;
        /// <summary>
        /// Keys are url hash codes stored as strings; a url whose key is present is not downloaded
        /// again.
        /// </summary>
        Dictionary<string, string> dicUrl = new Dictionary<string, string>();
        private Sprite spriteMale;
        private Sprite spriteFemale;
        private Sprite spriteDefault;//默认图片
        /// <summary>
        /// Creates the cache folder before any write, then reads the three stock sprites from the
        /// SpriteRenderers on prefabs under Resources.
        /// </summary>
        void Awake()
        {
           
            if (!Directory.Exists(Application.persistentDataPath + "/ImageCache/"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/ImageCache/");
            }
            spriteMale = Resources.Load<GameObject>("prefabs/ResRef/role_008").GetComponent<SpriteRenderer>().sprite;
            spriteFemale = Resources.Load<GameObject>("prefabs/ResRef/role_009").GetComponent<SpriteRenderer>().sprite;
            spriteDefault = Resources.Load<GameObject>("prefabs/ResRef/role_icon_01").GetComponent<SpriteRenderer>().sprite;
        }

        /// <summary>
        /// Sets the async image.
        /// </summary>
        /// <param name="url">URL.</param>
        public void SetAsyncImage(string url, string name,bool isFromParent = false)
        {
            // The target is resolved first, so a missing target or an empty url ends the call with
            // no change.
            CircleImage icon = GetIcon(name, isFromParent);
            if (icon == null || url == string.Empty)
            {
                return;
            }
            // If the matching stock sprite failed to load, the icon keeps its current sprite.
            if (url.Equals("male") || url.Equals("female"))
            {
                if (url.Equals("male") && spriteMale != null)
                {
                    icon.sprite = spriteMale;
                }
                else if (url.Equals("female") && spriteFemale != null)
                {
                    icon.sprite = spriteFemale;
                }
            }
            else
            {
                // Whether a cached file exists for this url decides between a download and a local
                // read; the file's name comes from getFileName.
                if (!File.Exists(getFileName(url)))
                {


                    if (dicUrl.ContainsKey(url.GetHashCode().ToString()))
                    {
                        return;
                    }
                    {
                        // The default sprite holds the place until DownloadImage sets the real
                        // one.
                        icon.sprite = spriteDefault;
                        // Coroutines need an active object; while this one is inactive nothing is
                        // loaded and the icon stays on the default sprite.
                        if (gameObject.activeInHierarchy)
                        {
                            StartCoroutine(DownloadImage(url, name, isFromParent));
                        }
                    }
                   
                }
                else
                {
                    if (gameObject.activeInHierarchy)
                    {
                        StartCoroutine(LoadLocalImage(url, name, isFromParent));
                    }
                }
            }

        }
        public void SetAsyncImageCommon(string url, string imageName)
        {
            // imageName is a child path under listParent; it must exist and carry a RawImage.
            RawImage targetImage = listParent.transform.FindChild(imageName).GetComponent<RawImage>();
            if (!File.Exists(getFileName(url)))
            {
                if (dicUrl.ContainsKey(url.GetHashCode().ToString()))
                {
                    return;
                }
                // The coroutine runs on the net manager, so it is not tied to this object's active
                // state.
                LuaFramework.LuaHelper.GetNetManager().StartCoroutine(LoadOnlineImage_Coroutine(url, targetImage));
            }
            else
            {
                LuaFramework.LuaHelper.GetNetManager().StartCoroutine(LoadLocalImage_Coroutine(url, targetImage));
            }
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        /// <returns>The icon.</returns>
        /// <param name="name">Name.</param>
        /// <param name="isFromParent">If set to <c>true</c> is from parent.</param>
        private CircleImage GetIcon(string name, bool isFromParent)
        {
            // With isFromParent, the name is searched across the scene and the CircleImage sits on
            // that object itself. Otherwise the name is a child of listParent and the CircleImage
            // is on that child's icon_url child. Either way, a missing target gives null.
            Transform target = null;
            if (isFromParent)
            {
                if (GameObject.Find(name) == null)
                {
                    return null;
                }
                target = GameObject.Find(name).transform;
            }
            else
            {
                target = listParent.transform.FindChild(name);
            }
            CircleImage icon = null;
            if (target != null)
            {
                if (isFromParent)
                {
                    icon = target.GetComponent<CircleImage>();
                }
                else
                {
                    icon = target.FindChild("icon_url").GetComponent<CircleImage>();
                }
            }
            return icon;
        }

        private IEnumerator DownloadImage(string url, string name , bool isFromParent)
        {
            WWW www = new WWW(url);
            yield return www;
            // Only a finished, error-free request is decoded; any error is logged and the icon
            // keeps the default sprite.
            if (www.isDone && www.error == null)
            {
                try
                {
                    Texture2D image = www.texture;
                    // An empty texture is logged and is neither cached nor shown.
                    if (image.width == 0 || image.height == 0)
                    {
                        Debug.LogError("图片有问题  不做保存");
                        yield break;
                    }
                    // Every download is re-encoded as PNG before it is written to the cache.
                    byte[] pngData = image.EncodeToPNG();
                    File.WriteAllBytes(getFileName(url), pngData);
                    // The icon is found again here because its object may have been removed during
                    // the download.
                    CircleImage icon = GetIcon(name, isFromParent);
                    if (icon != null)
                    {
                        // A pivot of Vector2.zero puts the sprite's origin at its bottom-left
                        // corner.
                        icon.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
                    }
                    else
                    {
                        Debug.Log("OBJ  已回收");
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError(" 捕获异常:" + e.ToString());
                }
            }
            else
            {
                Debug.LogError(www.error);
            }
        }

        /// <summary>
        /// Loads the local image.
        /// </summary>
        /// <returns>The local image.</returns>
        /// <param name="url">URL.</param>
        /// <param name="name">Name.</param>
        /// <param name="isFromParent">If set to <c>true</c> is from parent.</param>
        private IEnumerator LoadLocalImage(string url, string name,bool isFromParent)
        {
            string filePath = "file:///" + getFileName(url);
            WWW www = new WWW(filePath);
            yield return www;
            Texture2D image = www.texture;
            CircleImage icon = GetIcon(name, isFromParent);
            if (icon != null)
            {
                icon.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.zero);
            }
            else
            {
                Debug.Log("OBJ  已回收");
            }
        }
        public string getFileName(string url)
        {
            // The cache path is built on first use and kept in path.
            if (path == string.Empty)
            {
                path = Application.persistentDataPath + "/ImageCache/";
            }
            string str;
            // Gif urls keep a .gif name and all others get .png; for example, a url ending in
            // a.gif whose hash is 123 maps to ImageCache/123.gif.
            if (url.EndsWith(".gif"))
            {
                str = path + url.GetHashCode() + ".gif";
            }
            else
            {
                str = path + url.GetHashCode() + ".png";
            }
            return str;
        }

        #region 群消息请求图片
        IEnumerator LoadOnlineImage_Coroutine(string url, RawImage targetImage)
        {
           
            WWW www = new WWW(url);
             yield return www;
            if (www.isDone && www.error == null)
            {
                try
                {
                    // The raw bytes are cached unchanged, so a gif keeps its frames on disk.
                    byte[] data = www.bytes;
                    File.WriteAllBytes(getFileName(url), data);

                    // Gifs go to a UniGifPlayer on the image, which decodes the bytes itself;
                    // other images use the WWW texture directly.
                    if (url.EndsWith(".gif"))
                    {

                        UniGifPlayer gifPlayer = GetUniGifPlayer(targetImage);
                        if (gifPlayer != null)
                        {
                            // The gif runs on its player, so StopAllCoroutines stops only an
                            // earlier gif on this image before the new one starts.
                            gifPlayer.StopAllCoroutines();
                            gifPlayer.StartCoroutine(gifPlayer.SetGifBytesCoroutine(data, true));
                        }
                    }
                    else
                    {
                        Texture2D texture = www.texture;
                        targetImage.texture = texture;
                        SetImageSize(targetImage, texture);
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError(" download file error" + e.ToString());
                }
            }
            else
            {
                Debug.LogError(www.error);
            }
        }
        IEnumerator LoadLocalImage_Coroutine(string url, RawImage targetImage)
        {
            // A null image ends the coroutine before any load starts.
            if (targetImage == null)
            {
                yield break;
            }
            string filePath = "file:///" + getFileName(url);
            if (url.EndsWith(".gif"))
            {
                UniGifPlayer gifPlayer = GetUniGifPlayer(targetImage);
                if (gifPlayer != null)
                {
                    gifPlayer.StopAllCoroutines();
                    // The gif player reads the cached file itself through its file url.
                    gifPlayer.StartCoroutine(gifPlayer.SetGifFromUrlCoroutine(filePath, true));
                }
            }
            else
            {
                WWW www = new WWW(filePath);
                yield return www;
                Texture2D texture = www.texture;
                targetImage.texture = texture;
                SetImageSize(targetImage, texture);
            }
            // SetNativeSize then sizes the rect to the image's current texture.
            targetImage.SetNativeSize();
        }
        /// <summary>
        /// Reuses the UniGifPlayer already on the image or adds one. On each call it points the
        /// player at the image and sets it to build textures in a coroutine.
        /// </summary>
        UniGifPlayer GetUniGifPlayer(RawImage targetImage)
        {
            if (targetImage == null)
            {
                return null;
            }
            UniGifPlayer gifPlayer = targetImage.gameObject.GetComponent<UniGifPlayer>();
            if (gifPlayer == null)
            {
                gifPlayer = targetImage.gameObject.AddComponent<UniGifPlayer>();
            }
            gifPlayer.rawImage = targetImage;
            gifPlayer.useCoroutineGetTexture = true;
            return gifPlayer;
        }
        void SetImageSize( RawImage targetImage, Texture texture)
        {
            // Only a change in size is written. Example: a 120 by 80 texture sets sizeDelta to
            // (120, 80), and a LayoutElement, if present, gets the same preferred size so that
            // layout groups keep it.
            if (targetImage.rectTransform.sizeDelta.x != texture.width || targetImage.rectTransform.sizeDelta.y != texture.height)
            {
                targetImage.rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
                LayoutElement layoutElement = targetImage.gameObject.GetComponent<LayoutElement>();
                if(layoutElement != null)
                {
                    layoutElement.preferredWidth = texture.width;
                    layoutElement.preferredHeight = texture.height;
                }
                
            }
        }
        #endregion
    }
}
