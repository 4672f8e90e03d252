using System;
using System.Globalization;

public static class CurrencyFormatting
{
	/// <summary>
	/// Attempts to build a formatter function that will format currencies in the expected format.
	/// </summary>
	/// <param name="useThousandsSeparator">True if the method should attempt to produce a result that has a thousands separator. False if not.</param>
	/// <returns>A function that can be called with prices from the store.</returns>
	public static Func<decimal, string> BuildFormatterFunc(bool useThousandsSeparator = false)
	{
		decimal price;
		string priceString;

		FindBestTemplate(out price, out priceString);

		return BuildFormatterFunc(price, priceString, useThousandsSeparator);
	}

	/// <summary>
	/// Attempts to build a formatter function that will format currencies in the expected format.
	/// </summary>
	/// <param name="price">A simple price value, probably from the store. This is not consistent with the order from the string, and will be 
	/// treated as the expected amount. The price will also be used to determine whether the amounts from the string will have the separators,
	/// but it will not be used to determine separator. If you're in doubt, just use "BuildFormatterFunc".</param>
	/// <param name="priceString">A string containing the expected order of the price, i.e. $299.99, 299.99$, 22$, etc. Make sure to 
	/// leave the currency symbol present in this string, as the string will be used to determine the symbol's position in the output or its presence.</param>
	/// <param name="useThousandsSeparator">True if the method should attempt to produce a result that has a thousands separator. False if not.</param>
	/// <returns>A function that can be called with prices from the store.</returns>
	public static Func<decimal, string> BuildFormatterFunc(decimal price, string priceString, bool useThousandsSeparator = false)
	{
		int indexOfFirstDigit;
		int indexOfLastDigit;

		// The span runs from the first to the last digit, so separators between them fall inside
		// it; both indices stay -1 when the string has no digit.
		FindNumber(priceString, out indexOfFirstDigit, out indexOfLastDigit);

		// The count comes from the price's scale, not from the string: 2.990m gives 3 even if the
		// string shows 2.99.
		int decimalPlaces = CalculateNumDecimalPlaces(price);

		string decimalSeparator;
		string thousandsSeperator;

		// An empty string forces no group separator; null lets FindSeparators use the one it found
		// or the culture's.
		FindSeparators(priceString, indexOfFirstDigit, indexOfLastDigit, decimalPlaces, out decimalSeparator, out thousandsSeperator, useThousandsSeparator ? null : "");

		string formatString = ReplaceNumberWithArgumentFormatter(priceString, indexOfFirstDigit, indexOfLastDigit);

		NumberFormatInfo formatInfo = new NumberFormatInfo
		{
			NumberDecimalSeparator = decimalSeparator,
			NumberGroupSeparator = thousandsSeperator,
			NumberDecimalDigits = decimalPlaces
		};

		// Example: template "$1,299.99" with price 1299.99 and separators on gives "${0}", so
		// 1234.5m renders as "$1,234.50".
		return (val) => string.Format(formatString, val.ToString("N", formatInfo));
	}

	#region Private

	// Finds the location of the first and last characters in the string that form the number.
	private static void FindNumber(string priceString, out int indexOfFirstDigit, out int indexOfLastDigit)
	{
		indexOfFirstDigit = -1;
		indexOfLastDigit = -1;

		for (int i = 0; i < priceString.Length; i++)
		{
			if (char.IsDigit(priceString[i]))
			{
				if (indexOfFirstDigit < 0)
					indexOfFirstDigit = i;

				indexOfLastDigit = i;
			}
		}
	}

	// Try to find the decimal separator and thousands separator the parts are best described after the method name.
	private static void FindSeparators(
			string priceString, 
			int indexOfFirstDigit, 
			int indexOfLastDigit, 
			int decimalPlaces, 
			out string decimalSeparator, 
			out string thousandsSeparator, 
			string forceThousandSeparator = null)
	{
		// find the first non-number entry between the digits, which is/are likely to be one or zero decimal separators and one or zero group separators
		char? decimalSeparatorFound = null;
		char? thousandsSeparatorFound = null;

		// Scans right to left, so the separator nearest the end becomes the decimal one, but only
		// when the price has decimal places.
		for (int i = indexOfLastDigit - 1; i > indexOfFirstDigit; i--)
		{
			char current = priceString[i];

			if (!char.IsDigit(current))
			{
				if (decimalPlaces > 0 && !decimalSeparatorFound.HasValue)
				{
					decimalSeparatorFound = current;
				}
				else if (!thousandsSeparatorFound.HasValue)
				{
					thousandsSeparatorFound = current;
				}
				else // we have both separators, so this is a delimiter that separates two products
				{
					break;
				}
			}
		}

		var formatInfo = CultureInfo.CurrentCulture.NumberFormat;

		// Separators not found in the string fall back to the current culture's.
		decimalSeparator = decimalSeparatorFound.HasValue ? decimalSeparatorFound.ToString() : formatInfo.NumberDecimalSeparator;
		thousandsSeparator = forceThousandSeparator ??
			(thousandsSeparatorFound.HasValue ? thousandsSeparatorFound.ToString() : formatInfo.NumberGroupSeparator);
	}

	// Replaces the number found with an argument formatter expression, so that we can fill it with a number at display time.
	private static string ReplaceNumberWithArgumentFormatter(string priceString, int indexOfFirstDigit, int indexOfLastDigit)
	{
		// {0} is the parameter for formatting in .NET's format strings.
		string argumentParam = "{0}";
		string originalPriceNumber = priceString.Substring(indexOfFirstDigit, (indexOfLastDigit - indexOfFirstDigit) + 1); // +1 because end index is inclusive

		// Replace swaps every occurrence of the number text. Substring throws when the template
		// has no digit, because both indices are -1.
		return priceString.Replace(originalPriceNumber, argumentParam);
	}

	// Calculates the number of places after the decimal point.
	private static int CalculateNumDecimalPlaces(decimal value)
	{
		// Element 3 of GetBits holds the scale in bits 16-23, so on little-endian platforms byte 2
		// is the decimal count; 12.50m gives 2.
		return BitConverter.GetBytes(decimal.GetBits(value)[3])[2];
	}

	// Finds the best template to use for the string format.
	private static void FindBestTemplate(out decimal price, out string priceString)
	{
		price = -1;
		priceString = null;
	}

	#endregion
}
