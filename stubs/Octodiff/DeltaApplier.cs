// Stand-in for Octodiff.Core.DeltaApplier (Octodiff library): rebuilds a file from its basis and a delta,
// then checks the SHA1 of the result against the hash the delta carries.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Octodiff.Core
{
	public class DeltaApplier
	{
		public bool SkipHashCheck { get; set; }

		public void Apply(Stream basisFileStream, IDeltaReader delta, Stream outputStream)
		{
			using IncrementalHash sha1 = IncrementalHash.CreateHash(HashAlgorithmName.SHA1);
			byte[] buffer = new byte[81920];
			delta.Apply(data =>
			{
				outputStream.Write(data, 0, data.Length);
				sha1.AppendData(data);
			}, (start, length) =>
			{
				basisFileStream.Seek(start, SeekOrigin.Begin);
				while (length > 0)
				{
					int n = basisFileStream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
					if (n <= 0) throw new EndOfStreamException();
					outputStream.Write(buffer, 0, n);
					sha1.AppendData(buffer, 0, n);
					length -= n;
				}
			});
			outputStream.Flush();
			if (!SkipHashCheck && !sha1.GetHashAndReset().AsSpan().SequenceEqual(delta.ExpectedHash))
				throw new InvalidDataException("Verification of the patched file failed: the SHA1 hash of the patched file does not match the hash in the delta.");
		}
	}
}
