using System;

namespace Cyvanix.Dornetro
{
	/// <summary>
	/// Values count up from zero in declaration order.
	/// </summary>
	[Flags]
	public enum PhoneticSymbolCategory
	{
		PulmonicConsonant,
		NonPulmonicConsonant,
		Other,
		UnroundedVowel,
		RoundedVowel,
		Diacritic,
		Suprasegmental,
		ToneAndWordAccent,
		Extra,
	}
}
