/*
 * Holds one serializable pair of strings, From and To, set together by the constructor.
 */
using System;

namespace Cyvanix.Dornetro
{
	[System.Serializable]
	public struct CommandReplacement
	{
		public string From;
		public string To;

		public CommandReplacement (string from, string to)
		{
			this.From = from;
			this.To = to;
		}
	}
}
