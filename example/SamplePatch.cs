// The start's sample patch 1.0.0 -> 1.0.1, built from the shipped package as a patch tool would: an update.manifest
// bringing a new version.txt and release notes, deleting the old notes, and rebuilding files.txt from an Octodiff
// delta (byte layout in stubs/Octodiff/BinaryDeltaReader.cs) that copies what the lists share from the basis.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public static class SamplePatch
{
	public static void Write(string versionDir, string package)
	{
		byte[] basis;
		using (ZipArchive shipped = ZipFile.OpenRead(package))
		using (Stream s = shipped.GetEntry("files.txt").Open())
		using (MemoryStream m = new MemoryStream())
		{
			s.CopyTo(m);
			basis = m.ToArray();
		}
		string[] list = Encoding.UTF8.GetString(basis).Split('\n', StringSplitOptions.RemoveEmptyEntries)
			.Where(f => f != "notes/1.0.0.txt").Append("notes/1.0.1.txt").OrderBy(f => f, StringComparer.Ordinal).ToArray();
		byte[] files = Encoding.UTF8.GetBytes(string.Join("\n", list) + "\n");
		using (ZipArchive zip = new ZipArchive(File.Create(Path.Combine(versionDir, "1.0.0-1.0.1.zip")), ZipArchiveMode.Create))
		{
			Add(zip, "update.manifest", Encoding.UTF8.GetBytes("new|version.txt\nnew|notes/1.0.1.txt\ndel|notes/1.0.0.txt\nmod|files.txt|"
				+ Convert.ToHexStringLower(MD5.HashData(files)) + "\n"));
			Add(zip, "version.txt", Encoding.UTF8.GetBytes("1.0.1"));
			Add(zip, "notes/1.0.1.txt", Encoding.UTF8.GetBytes("1.0.1: sample patch.\n"));
			Add(zip, "files.txt.delta", Delta(basis, files));
		}
	}

	static void Add(ZipArchive zip, string name, byte[] bytes)
	{
		using (Stream s = zip.CreateEntry(name).Open())
			s.Write(bytes, 0, bytes.Length);
	}

	/// <summary>Copies the start and the end that basis and target share, and carries the middle as data.</summary>
	public static byte[] Delta(byte[] basis, byte[] target)
	{
		int head = 0, tail = 0;
		while (head < basis.Length && head < target.Length && basis[head] == target[head])
			head++;
		while (tail < basis.Length - head && tail < target.Length - head && basis[basis.Length - 1 - tail] == target[target.Length - 1 - tail])
			tail++;
		MemoryStream m = new MemoryStream();
		BinaryWriter w = new BinaryWriter(m);
		byte[] hash = SHA1.HashData(target);
		w.Write(Encoding.ASCII.GetBytes("OCTODELTA"));
		w.Write((byte)1);
		w.Write("SHA1");
		w.Write(hash.Length);
		w.Write(hash);
		w.Write(Encoding.ASCII.GetBytes(">>>"));
		w.Write((byte)0x60);
		w.Write(0L);
		w.Write((long)head);
		w.Write((byte)0x80);
		w.Write((long)(target.Length - head - tail));
		w.Write(target, head, target.Length - head - tail);
		w.Write((byte)0x60);
		w.Write((long)(basis.Length - tail));
		w.Write((long)tail);
		return m.ToArray();
	}
}
