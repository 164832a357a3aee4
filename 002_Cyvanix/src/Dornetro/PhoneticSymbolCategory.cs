using System;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Each value is a bit of its own, so categories combine with | and test with HasFlag.
	/// </summary>
	[Flags]
	public enum PhoneticSymbolCategory
	{
		PulmonicConsonant = 1 << 0,
		NonPulmonicConsonant = 1 << 1,
		Other = 1 << 2,
		UnroundedVowel = 1 << 3,
		RoundedVowel = 1 << 4,
		Diacritic = 1 << 5,
		Suprasegmental = 1 << 6,
		ToneAndWordAccent = 1 << 7,
		Extra = 1 << 8,
	}
}
