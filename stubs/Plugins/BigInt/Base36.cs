// Stand-in for Intworks.BigInt: Base36.Decode, a base-36 text (0-9, a-z, either case) to its number.
using System;

namespace Intworks.BigInt
{
	public static class Base36
	{
		public static long Decode(string value)
		{
			long result = 0;
			foreach (char c in value.ToLowerInvariant())
			{
				int digit = c >= '0' && c <= '9' ? c - '0' : (c >= 'a' && c <= 'z' ? c - 'a' + 10 : -1);
				if (digit < 0)
				{
					throw new ArgumentException("Base36.Decode: '" + c + "' is not a base-36 digit");
				}
				result = checked(result * 36 + digit);
			}
			return result;
		}
	}
}
