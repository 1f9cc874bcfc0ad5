// Stand-in for Octodiff.Core.BinaryDeltaReader / IDeltaReader (Octodiff library): reads a binary delta.
// Byte layout (this stand-in's version of the Octodiff delta format, little-endian):
//   "OCTODELTA" (9 ASCII bytes), version byte 0x01,
//   hash algorithm name as a BinaryWriter string (7-bit-encoded length, UTF-8; must be "SHA1"),
//   expected hash: Int32 length, then that many bytes (SHA1 of the whole patched output),
//   ">>>" (3 ASCII bytes, end of metadata),
//   then commands until end of stream:
//     0x60 copy: Int64 start, Int64 length  -> copy that range of the basis file to the output
//     0x80 data: Int64 length, then length bytes -> write those bytes to the output
using System;
using System.IO;
using System.Text;
using Octodiff.Diagnostics;

namespace Octodiff.Core
{
	public interface IDeltaReader
	{
		byte[] ExpectedHash { get; }
		void Apply(Action<byte[]> writeData, Action<long, long> copy);
	}

	public sealed class BinaryDeltaReader : IDeltaReader
	{
		static readonly byte[] Header = Encoding.ASCII.GetBytes("OCTODELTA");
		static readonly byte[] EndOfMetadata = Encoding.ASCII.GetBytes(">>>");
		const byte CopyCommand = 0x60, DataCommand = 0x80;

		readonly BinaryReader reader;
		readonly IProgressReporter progress;
		byte[] expectedHash;

		public BinaryDeltaReader(Stream stream, IProgressReporter progressReporter)
		{
			reader = new BinaryReader(stream, Encoding.UTF8, true);
			progress = progressReporter ?? new NullProgressReporter();
		}

		public byte[] ExpectedHash
		{
			get { ReadMetadata(); return expectedHash; }
		}

		void ReadMetadata()
		{
			if (expectedHash != null) return;
			reader.BaseStream.Seek(0, SeekOrigin.Begin);
			Expect(Header, "not a delta file");
			if (reader.ReadByte() != 0x01) throw new InvalidDataException("Unsupported delta version");
			string algorithm = reader.ReadString();
			if (algorithm != "SHA1") throw new InvalidDataException("Unsupported hash algorithm: " + algorithm);
			expectedHash = reader.ReadBytes(reader.ReadInt32());
			Expect(EndOfMetadata, "missing end of metadata");
		}

		void Expect(byte[] bytes, string message)
		{
			byte[] read = reader.ReadBytes(bytes.Length);
			if (!read.AsSpan().SequenceEqual(bytes)) throw new InvalidDataException("Corrupt delta: " + message);
		}

		public void Apply(Action<byte[]> writeData, Action<long, long> copy)
		{
			ReadMetadata();
			Stream s = reader.BaseStream;
			while (s.Position < s.Length)
			{
				progress.ReportProgress("Applying delta", s.Position, s.Length);
				byte command = reader.ReadByte();
				if (command == CopyCommand)
				{
					long start = reader.ReadInt64();
					copy(start, reader.ReadInt64());
				}
				else if (command == DataCommand)
				{
					long length = reader.ReadInt64();
					byte[] data = reader.ReadBytes(checked((int)length));
					if (data.Length != length) throw new InvalidDataException("Corrupt delta: data command truncated");
					writeData(data);
				}
				else throw new InvalidDataException("Corrupt delta: unknown command 0x" + command.ToString("x2"));
			}
			progress.ReportProgress("Applying delta", s.Length, s.Length);
		}
	}
}
