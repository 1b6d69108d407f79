/*
 * Loads two textures into new RawImages through the game's observable texture load and joins both
 * loads with WhenAll, which emits only after every source has completed. The names "a" and "b"
 * then show that each image got its own texture and not the other's.
 */
using JALRERA.Utility;
using NUnit.Framework;
using UniRx;
using UnityEngine;
using UnityEngine.Hosting;
using UnityEngine.UI;

namespace Game.Tests
{
    /// <summary>The game's art loads, as its screens wait for them.</summary>
    public class AssetLoadTest : PlayerFixture
    {
        [Test]
        public void TextureLoadsShowTheirTexturesAndComplete()
        {
            var images = new[] { new GameObject("imgA").AddComponent<RawImage>(), new GameObject("imgB").AddComponent<RawImage>() };
            var loaded = false;
            Observable.WhenAll(images[0].LoadingTextureAsObservable("textures", "a"), images[1].LoadingTextureAsObservable("textures", "b"))
                .Subscribe(_ => loaded = true);
            Assert.That(PlayerLoop.RunUntil(() => loaded, 2f), Is.True, "both loads completed");
            Assert.That(images[0].texture.name + " " + images[1].texture.name, Is.EqualTo("a b"));
        }
    }
}
