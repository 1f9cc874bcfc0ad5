/*
 * Fills world SpriteRenderers, found by scene object name, from urls, using the same ImageCache
 * folder and url-hash file names. SetAsyncImage picks a stock sprite for "male" or "female", loads
 * a cached file, or downloads one, and dicUrl allows one download per url at a time. Each loaded
 * image becomes a centered sprite, and dealSpriteScale rescales the object so it comes out the
 * same size whatever the image's pixel size.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine.UI;

namespace ixteria
{
    /// <summary>
    /// Loads sprites asynchronously, caching downloaded images on disk.
    /// </summary>
    public class AsyncSpriteDownload : MonoBehaviour
    {
        private string path = string.Empty;
        /// <summary>
        /// Holds urls with a download in flight, keyed by hash code. An entry is added before the
        /// coroutine starts and removed when it ends or the object is deactivated, so repeat
        /// requests for that url are dropped meanwhile.
        /// </summary>
        Dictionary<string, string> dicUrl = new Dictionary<string, string>();
        private Sprite spriteMale;
        private Sprite spriteFemale;
        void Awake()
        {
            if (!Directory.Exists(Application.persistentDataPath + "/ImageCache/"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/ImageCache/");
            }
            // The stock sprites come from the SpriteRenderers on prefabs under Resources.
            spriteMale = Resources.Load<GameObject>("prefabs/ResRef/role_008").GetComponent<SpriteRenderer>().sprite;
            spriteFemale = Resources.Load<GameObject>("prefabs/ResRef/role_009").GetComponent<SpriteRenderer>().sprite;
        }

        // Deactivation stops the downloads in flight, so their urls are freed for another request.
        void OnDisable()
        {
            dicUrl.Clear();
        }

        void Start()
        {
            string str = this.gameObject.name;
        }
        /// <summary>
        /// Sets the async image.
        /// </summary>
        /// <param name="url">URL.</param>
        public void SetAsyncImage(string url, string name)
        {
            SpriteRenderer icon = GetIcon(name);
            // A missing renderer or an empty url ends the call before the cache is checked.
            if (icon == null || url == string.Empty)
            {
                return;
            }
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
                // A cached file is always used when it exists; a missing one is downloaded unless
                // that url is already in flight.
                if (!File.Exists(getFileName(url)))
                {
                    if (dicUrl.ContainsKey(url.GetHashCode().ToString()))
                    {
                        return;
                    }
                    // The key is added only when the coroutine will start, so an inactive object
                    // leaves no entry behind.
                    if (this.gameObject.activeInHierarchy)
                    {
                        dicUrl.Add(url.GetHashCode().ToString(), url);
                        StartCoroutine(DownloadImage(url, name));
                    }
                }
                else
                {
                    if (this.gameObject.activeInHierarchy)
                    {
                        StartCoroutine(LoadLocalImage(url, name));
                    }
                }
            }

        }
        public SpriteRenderer GetIcon(string name)
        {
            // GameObject.Find searches active objects by name. The result is null when none
            // matches, and the renderer is null when the object has none.
            GameObject icon = GameObject.Find(name);
            if (icon != null)
            {
                return icon.GetComponent<SpriteRenderer>();
            }
            return null;

        }
        private IEnumerator DownloadImage(string url, string name)
        {
            WWW www = new WWW(url);
            yield return www;
            if (www.isDone && www.error == null)
            {
                try
                {
                    Texture2D image = www.texture;
                    // Zero-size textures are logged and neither cached nor shown, but the url's
                    // key is still removed below.
                    if (image.width == 0 || image.height == 0)
                    {
                        Debug.LogError("图片有问题  不做保存");
                    }
                    else
                    {
                        byte[] pngData = image.EncodeToPNG();
                        // The PNG re-encode is written to getFileName, which here gives every url
                        // a .png name.
                        File.WriteAllBytes(getFileName(url), pngData);
                        // The renderer is found again because its object may be gone once the
                        // download ends.
                        SpriteRenderer icon = GetIcon(name);
                        if (icon != null)
                        {
                            icon.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.one / 2);
                            dealSpriteScale(name, image.width, image.height);
                        }
                        else
                        {
                            Debug.Log("OBJ  已回收");
                        }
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
            // Removal runs after both success and failure, so a failed url can be requested again;
            // Dispose then frees the WWW request.
            dicUrl.Remove(url.GetHashCode().ToString());
            www.Dispose();
        }
        private IEnumerator LoadLocalImage(string url, string name)
        {
            string filePath = "file:///" + getFileName(url);
            WWW www = new WWW(filePath);
            yield return www;
            Texture2D image = www.texture;
            SpriteRenderer icon = GetIcon(name);
            if (icon != null)
            {
                icon.sprite = Sprite.Create(image, new Rect(0, 0, image.width, image.height), Vector2.one / 2);
                dealSpriteScale(name, image.width, image.height);
            }
            else
            {
                Debug.Log("OBJ  已回收");
            }
            www.Dispose();
        }

        #region 遍历大小调整方法
        public void dealSpriteScale(string name, float w, float h)
        {
            GameObject target = GameObject.Find(name);
            if (target != null)
            {
                // The scale is 88 divided by the pixel size on each axis, so a 176 by 88 image
                // gets (0.5, 1, 1). With Sprite.Create's default of 100 pixels per unit, the
                // sprite ends up 0.88 units square in local space.
                float bw = 88 / w;
                float bh = 88 / h;
                target.transform.localScale = new Vector3(bw, bh, 1);
            }
        }
        #endregion

        public string getFileName(string url)
        {
            if (path == string.Empty)
            {
                path = Application.persistentDataPath + "/ImageCache/";
            }
            return path + url.GetHashCode() + ".png";
        }
    }
}
