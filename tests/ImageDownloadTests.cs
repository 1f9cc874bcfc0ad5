/*
 * Tests the two image loaders against each test's local server. Sprite loads go onto a
 * SpriteRenderer found by object name, icon loads go into a list row's icon_url CircleImage, and
 * chat images go into a RawImage or a GIF player. Each test writes files into the Host's www
 * folder, calls SetAsyncImage or SetAsyncImageCommon, and steps frames until the target component
 * changes. It then checks the server's request count and the files in the image cache. Managers
 * runs first in each test, creating the GameManager object and NetworkManager that Main.Start
 * would create.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LuaFramework;
using ixteria;
using Xunit;

public class ImageDownloadTests
{
	// The managers Main.Start puts on the GameManager object; the GIF and chat images run on the net manager.
	static void Managers()
	{
		new GameObject("GameManager");
		AppFacade.Instance.AddManager<NetworkManager>("NetworkManager");
	}

	/// <summary>
	/// Writes raw bytes straight into the served folder, where Host.Publish would write text, and
	/// returns the URL the loaders are given.
	/// </summary>
	static string Serve(Host host, string name, byte[] bytes)
	{
		File.WriteAllBytes(Path.Combine(host.www, name), bytes);
		return host.Server.Url + "/" + name;
	}

	/// <summary>
	/// A minimal GIF89a with a logical screen descriptor and no frames: width and height each fill
	/// one low byte (0..255) with a zero high byte, then flags, background and aspect bytes are
	/// zero, and 0x3B ends the file.
	/// </summary>
	static byte[] Gif(int w, int h) => new byte[] { (byte)'G', (byte)'I', (byte)'F', (byte)'8', (byte)'9', (byte)'a', (byte)w, 0, (byte)h, 0, 0, 0, 0, 0x3B };

	/// <summary>
	/// Builds list/name/icon_url: SetAsyncImage gets the row name, and the tests read the result
	/// from the icon_url child's CircleImage.
	/// </summary>
	static CircleImage Row(Transform list, string name)
	{
		GameObject row = new GameObject(name);
		row.transform.SetParent(list, false);
		GameObject icon = new GameObject("icon_url");
		icon.transform.SetParent(row.transform, false);
		return icon.AddComponent<CircleImage>();
	}

	[Fact]
	public void FirstRequestDownloadsAndCachesTheNextLoadsFromTheCache()
	{
		using (Host host = new Host())
		{
			Managers();
			string png = Serve(host, "a.png", new Texture2D(176, 132).EncodeToPNG());

			// Sprites: the avatar object is found by name, scaled so the image spans 88 px.
			AsyncSpriteDownload sprites = new GameObject("loader").AddComponent<AsyncSpriteDownload>();
			SpriteRenderer avatar = new GameObject("avatar").AddComponent<SpriteRenderer>();
			// The same URL is requested twice before any frame runs; a request count of 1
			// afterwards shows the second call started no download.
			sprites.SetAsyncImage(png, "avatar");
			sprites.SetAsyncImage(png, "avatar");
			Assert.True(Host.Frames(() => avatar.sprite != null));
			Assert.Equal(1, host.Server.RequestCount);
			Assert.Equal(new Rect(0, 0, 176, 132), avatar.sprite.rect);
			// Each axis is scaled on its own: x is 88/176 = 0.5 and y is 88/132 ≈ 0.667, so the
			// aspect ratio is not kept.
			Assert.Equal(new Vector3(0.5f, 88f / 132, 1), avatar.transform.localScale);
			// LoadImage returning true shows the cached file decodes as an image, not merely that
			// it exists.
			Assert.True(new Texture2D(0, 0).LoadImage(File.ReadAllBytes(sprites.getFileName(png))));

			// With the server stopped, the next load can only come from the cache written by the
			// first download.
			host.StopServer();
			avatar.sprite = null;
			sprites.SetAsyncImage(png, "avatar");
			Assert.True(Host.Frames(() => avatar.sprite != null));
			Assert.Equal(176, avatar.sprite.rect.width);
			// "female" is not a URL and is checked with no frame stepped, so this built-in sprite
			// is set synchronously.
			sprites.SetAsyncImage("female", "avatar");
			Assert.Equal("role_009", avatar.sprite.name);
			// Starts a new server on the same folder; URLs made after this use its Url.
			host.Serve();

			// Icons: a list row's icon_url child shows the default sprite until the image arrives.
			AsyncImageDownload images = new GameObject("images").AddComponent<AsyncImageDownload>();
			images.listParent = new GameObject("list");
			CircleImage icon = Row(images.listParent.transform, "row1");
			string png2 = Serve(host, "c.png", new Texture2D(64, 48).EncodeToPNG());
			string gif = Serve(host, "b.gif", Gif(40, 30));
			images.SetAsyncImage(png2, "row1");
			// Checked before any frame, so the default sprite is set by the call itself.
			Assert.Equal("role_icon_01", icon.sprite.name);
			Assert.True(Host.Frames(() => icon.sprite.name != "role_icon_01"));
			Assert.Equal(new Rect(0, 0, 64, 48), icon.sprite.rect);
			Assert.True(File.Exists(images.getFileName(png2)));
			images.SetAsyncImage("male", "row1");
			Assert.Equal("role_008", icon.sprite.name);

			// Chat images: a PNG sizes the RawImage and its LayoutElement; a GIF goes to the GIF player.
			RawImage pic = LaunchScene.Child(images.listParent, "pic").AddComponent<RawImage>();
			LayoutElement layout = pic.gameObject.AddComponent<LayoutElement>();
			// pic is a child of listParent and is found by the name passed here.
			images.SetAsyncImageCommon(png2, "pic");
			Assert.True(Host.Frames(() => pic.texture != null));
			// The RawImage takes the PNG's pixel size (64 × 48), and the LayoutElement takes its
			// height.
			Assert.Equal(new Vector2(64, 48), pic.rectTransform.sizeDelta);
			Assert.Equal(48, layout.preferredHeight);
			RawImage anim = LaunchScene.Child(images.listParent, "anim").AddComponent<RawImage>();
			images.SetAsyncImageCommon(gif, "anim");
			Assert.True(Host.Frames(() => anim.texture != null));
			Assert.NotNull(anim.GetComponent<UniGifPlayer>());
			Assert.Equal(40, anim.texture.width);
			// The cached GIF equals the served bytes, so it is stored as downloaded.
			Assert.Equal(Gif(40, 30), File.ReadAllBytes(images.getFileName(gif)));
			// the cached gif starts while a chat image downloads, and leaves that download running
			anim.texture = null;
			pic.texture = null;
			images.SetAsyncImageCommon(Serve(host, "d.png", new Texture2D(20, 10).EncodeToPNG()), "pic");
			images.SetAsyncImageCommon(gif, "anim");
			// Both must arrive: 30 is the GIF header's height and 20 is d.png's width, so each
			// target received its own image.
			Assert.True(Host.Frames(() => anim.texture != null && pic.texture != null));
			Assert.Equal(30, anim.texture.height);
			Assert.Equal(20, pic.texture.width);
			Assert.Empty(Engine.errors);
		}
	}

	[Fact]
	public void FailedOrEmptyDownloadKeepsTheDefaultSpriteAndCachesNothing()
	{
		using (Host host = new Host())
		{
			Managers();
			// Three bytes that are no PNG: the server answers, but the body cannot be decoded.
			string blank = Serve(host, "blank.png", new byte[] { 1, 2, 3 });
			string missing = host.Server.Url + "/none.png";
			AsyncImageDownload images = new GameObject("images").AddComponent<AsyncImageDownload>();
			images.listParent = new GameObject("list");
			CircleImage icon = Row(images.listParent.transform, "row1");
			CircleImage icon2 = Row(images.listParent.transform, "row2");
			images.SetAsyncImage(blank, "row1");
			images.SetAsyncImage(missing, "row2");
			// Waits until both requests have reached the server, so any result is already under
			// way before the check below.
			Assert.True(Host.Frames(() => host.Server.RequestCount == 2));
			// Frames returns false when done stays false for the whole second; here that means
			// neither icon left the default.
			Assert.False(Host.Frames(() => icon.sprite.name != "role_icon_01" || icon2.sprite.name != "role_icon_01", 1));
			Assert.Equal("role_icon_01", icon.sprite.name);
			Assert.Equal("role_icon_01", icon2.sprite.name);
			Assert.Empty(Directory.GetFiles(Application.persistentDataPath + "/ImageCache/"));

			// A failed sprite download frees its url, so the next request tries again.
			AsyncSpriteDownload sprites = new GameObject("loader").AddComponent<AsyncSpriteDownload>();
			SpriteRenderer avatar = new GameObject("avatar").AddComponent<SpriteRenderer>();
			// The call repeats every frame, yet identical pending requests start only one
			// download; reaching 4 (2 + 2) shows the URL was requested again after it failed.
			Assert.True(Host.Frames(() => { sprites.SetAsyncImage(missing, "avatar"); return host.Server.RequestCount == 4; }));
			Assert.Null(avatar.sprite);
			Assert.Empty(Directory.GetFiles(Application.persistentDataPath + "/ImageCache/"));

			// So does a download stopped by deactivation, and a request while inactive starts nothing.
			string png = Serve(host, "a.png", new Texture2D(8, 8).EncodeToPNG());
			string png2 = Serve(host, "b.png", new Texture2D(16, 16).EncodeToPNG());
			sprites.SetAsyncImage(png, "avatar");
			sprites.gameObject.SetActive(false);
			// Made while the object is inactive: it starts nothing and records nothing.
			sprites.SetAsyncImage(png2, "avatar");
			sprites.gameObject.SetActive(true);
			sprites.SetAsyncImage(png, "avatar");
			Assert.True(Host.Frames(() => avatar.sprite != null));
			// png2 was not left pending by the inactive call, so it downloads now; a width of 16
			// tells it apart from the 8-px a.png.
			sprites.SetAsyncImage(png2, "avatar");
			Assert.True(Host.Frames(() => avatar.sprite.rect.width == 16));
			Assert.Empty(Engine.errors);
		}
	}
}
