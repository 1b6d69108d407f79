/*
 * UI helpers that set a layer on a whole object tree and load sprites and textures into Image and
 * RawImage. Loads come from asset bundles through AssetsManager or from a URL through WWWClient.
 * Other helpers build a sprite from a texture and destroy child objects. Several loaders disable
 * the image until data arrives. LoadingSprite and LoadingTexture tie their subscription to the
 * image's GameObject with AddTo, so it ends when that object is destroyed.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

namespace JALRERA.Utility
{
    public static class UGUIExtensions
    {
        public static void ChangeLayer(this GameObject self, string layerName)
        {
            self.layer = LayerMask.NameToLayer(layerName);
            foreach (Transform childTransform in self.transform)
            {
                childTransform.gameObject.ChangeLayer(layerName);
            }
        }

        public static IObservable<Unit> LoadingSpriteAsObservable(this Image image, string atlasName, string spriteName)
        {
            // CatchIgnore swallows a failure after the sprite is cleared, so subscribers see
            // completion, not an error. On success the sprite is set and one Unit is emitted.
            return JALRERA.Manager.AssetsManager.LoadingSpriteAtlasAsObservable(atlasName, spriteName).CatchIgnore((Exception error) =>
            {
                image.sprite = null;
            }).Do((Sprite sprite) =>
            {
                image.sprite = sprite;
            }).AsUnitObservable();
        }

        public static void LoadingSprite(this Image image, string atlasName, int spriteIndex)
        {
            // The index becomes a name through Extensions.ID, so 5 loads the sprite "ID_5".
            LoadingSpriteAsObservable(image, atlasName, Extensions.ID(spriteIndex)).Subscribe().AddTo(image.gameObject);
        }
        public static void LoadingSprite(this Image image, string atlasName, string spriteName)
        {
            LoadingSpriteAsObservable(image, atlasName, spriteName).Subscribe().AddTo(image.gameObject);
        }

        public static IObservable<Unit> LoadingTextureAsObservable(this RawImage image, string assetBundle, string fileName)
        {
            // Unlike the sprite version, a failure here reaches the observer as OnError, after the
            // image is enabled with no texture. The caller owns the returned subscription.
            return Observable.Create<Unit>(observer =>
            {
                return JALRERA.Manager.AssetsManager.LoadingAsObservable<Texture>(assetBundle, fileName).CatchIgnore((Exception error) =>
                {
                    image.enabled = true;
                    image.texture = null;
                    observer.OnError(error);
                }).Subscribe(texture =>
                {
                    image.enabled = true;
                    image.texture = texture;
                    observer.OnNext(Unit.Default);
                }, observer.OnCompleted);
            });
        }

        public static void LoadingTexture(this RawImage image, string assetBundle, string fileName, Action onComplete = null)
        {
            // The image stays disabled until a texture arrives, so a failed load leaves it
            // disabled.
            image.enabled = false;

            JALRERA.Manager.AssetsManager.LoadingAsObservable<Texture>(assetBundle, fileName).Subscribe(texture =>
            {
                image.enabled = true;
                image.texture = texture;
                onComplete?.Invoke();
            }).AddTo(image.gameObject);
        }

        public static void LoadingSpriteFromServer(this Image image, string url, Action completion = null)
        {
            WWWClient wwwClient = new WWWClient(image, url);
            wwwClient.Timeout = 120f;
            image.enabled = false;
            // OnDone applies the downloaded texture as a sprite, and only then re-enables the
            // image and calls completion.
            wwwClient.OnDone = (www) =>
            {
                image.SetSpreite(www.texture);
                image.enabled = true;
                completion?.Invoke();
            };
            wwwClient.Request();
        }

        public static void LoadingTextureFromServer(this RawImage image, string url, Action completion = null)
        {
            WWWClient wwwClient = new WWWClient(image, url);
            wwwClient.Timeout = 120f;
            image.enabled = false;
            wwwClient.OnDone = (www) =>
            {
                image.texture = www.texture;
                image.enabled = true;
                completion?.Invoke();
            };
            wwwClient.Request();
        }

        public static void SetSpreite(this Image image, UnityEngine.Object obj)
        {
            Texture2D texture = obj as Texture2D;
            // The sprite covers the whole texture with a centred pivot. An object that is not a
            // Texture2D leaves texture null, and reading its width throws.
            image.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        public static void RemoveChildrens(this RectTransform rt)
        {
            RemoveChildrens(rt.transform);
        }

        public static void RemoveChildrens(this Transform t)
        {
            foreach (Transform child in t)
            {
                // Destruction is deferred to the end of the frame, so the children remain until
                // then, and destroying them while iterating does not disturb the loop.
                UnityEngine.Object.DestroyObject(child.gameObject);
            }
        }
    }
}
