using System;
using System.Collections.Generic;
using System.Net;

namespace QUARAREN
{
	public static class Converter
	{
		/// <summary>
		/// Covnert a multidottet string into a ipaddress.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <returns>Ip address.</returns>
		public static IPAddress MultidottetStringToIPAddress(string value)
		{
			// IPAddress accepts only 4 or 16 bytes, so input must have exactly four or sixteen
			// dot-separated parts.
			return new IPAddress(MultidottetStringToBytes(value));
		}

		/// <summary>
		/// Convert a ipaddress into a multidottet string.
		/// </summary>
		/// <param name="value">Value to convert.</param>
		/// <returns>Multidottet string.</returns>
		public static string IPAddressToMultidottetString(IPAddress value)
		{
			return BytesToMultidottetString(value.GetAddressBytes());
		}

		/// <summary>
		/// Convert a set of bytes into a multidottet string.
		/// </summary>
		/// <param name="bytes">Value to convert.</param>
		/// <returns>Multidottet string.</returns>
		public static string BytesToMultidottetString(byte[] bytes)
		{
			string result = "";

			for (int i = 0; i < bytes.Length - 1; i++)
			{
				result += bytes[i].ToString() + ".";
			}

			result += bytes[bytes.Length - 1].ToString();

			return result;
		}

		/// <summary>
		/// Convert a multidottet string into a set of bytes.
		/// </summary>
		/// <param name="value">Value to convert, must be seperated with '.' characters.</param>
		/// <returns>Set of bytes.</returns>
		public static byte[] MultidottetStringToBytes(string value)
		{
			List<byte> result = new List<byte>();

			int lastSeperatorIndex = 0;

			for(int i = 0; i < value.Length; i++)
			{
				if(value[i] == '.')
				{
					// Each dot closes the part since the previous dot. Convert.ToByte throws on an
					// empty part or a value above 255.
					result.Add(Convert.ToByte(value.Substring(lastSeperatorIndex, i - lastSeperatorIndex)));
					lastSeperatorIndex = i + 1;
				}
			}

			// A trailing dot adds no final part, so "10.0." yields two bytes rather than three.
			if (value[value.Length - 1] != '.')
			{
				result.Add(Convert.ToByte(value.Substring(lastSeperatorIndex)));
			}

			return result.ToArray();
		}
	}
}
