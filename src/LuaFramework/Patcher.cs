using System.IO;
using Octodiff.Core;
using Octodiff.Diagnostics;

namespace LuaFramework {
	public class Patcher {
		/// <summary>
		/// Writes newFile = basisFile with the Octodiff delta applied (the delta's hash of the output is checked).
		/// </summary>
		public static void PatchDeltaFile(string basisFile, string deltaFile, string newFile) {
			using (FileStream basis = File.OpenRead(basisFile))
			using (FileStream delta = File.OpenRead(deltaFile))
			using (FileStream output = File.Create(newFile)) {
				new DeltaApplier { SkipHashCheck = false }.Apply(basis, new BinaryDeltaReader(delta, new NullProgressReporter()), output);
			}
		}
	}
}
