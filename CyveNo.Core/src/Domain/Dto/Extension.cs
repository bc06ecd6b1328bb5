/*
 * Joins a list of words into readable text with commas and a final "and".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace CyveNo.Core.Domain.Dto
{
	public static class Extension
	{
		public static string ToHumanize(this List<string> list)
		{
			var result = string.Empty;

			for (int i = 0; i < list.Count(); i++)
			{
				var separator = (i + 1) == list.Count ? " and " : ", ";
				if ((i + 1) == list.Count)
				{
					// On the last item the trailing ", " is cut and replaced by " and ": [a, b, c]
					// builds "a, b, " then becomes "a, b and c"; a single item returns itself and
					// an empty list returns empty.
					result = i == 0 ? list[i] : $"{result.Substring(0, result.Length - 2)}{separator}{list[i]}";
				}
				else
				{
					result += $"{list[i]}{separator}";
				}
			}

			return result;
		}
	}
}
