/*
 * Calls each TelroTor helper once with fixed inputs and prints each call beside its result. It is
 * a usage example that takes no input of its own.
 */
namespace TelroTorExample {

	using System;
	using System.Collections.Generic;
	using TelroTor;

	// Calls the TelroTor classes and prints what they return.
	public static class Program {
		public static void Main() {
			// The stored value is passed back to UInt32ToDate, so the two printed lines show a
			// round trip.
			uint date = Dates.DateTimeToUInt32(new DateTime(2024, 3, 15));
			Console.WriteLine("Dates.DateTimeToUInt32(2024-03-15) = {0}", date);
			Console.WriteLine("Dates.UInt32ToDate({0}) = {1:yyyy-MM-dd}", date, Dates.UInt32ToDate(date));
			Console.WriteLine("Dates.UInt32ToTimeSpan(134502) = {0}", Dates.UInt32ToTimeSpan(134502));

			double siri, brozek, fatpct, softfatpct, tbmcffm;
			// The five results come back through out parameters, and only three of them are
			// printed.
			DxaMath.CalculateWBResults(2500, 45000, 20000, out siri, out brozek, out fatpct, out softfatpct, out tbmcffm);
			Console.WriteLine("DxaMath.CalculateWBResults(2500, 45000, 20000): fat {0:0.0} %, Siri {1:0.0}, Brozek {2:0.0}", fatpct, siri, brozek);
			Console.WriteLine("DxaMath.YValueOnLine((0,1), (2,5), 3) = {0}", DxaMath.YValueOnLine(0, 1, 2, 5, 3));
			Console.WriteLine("DxaMath.GramsToPounds(1000) = {0:0.000}", DxaMath.GramsToPounds(1000));
			Console.WriteLine("DxaMath.Calc_K5_T5(1, 70, 1.8, 4) = {0}", DxaMath.Calc_K5_T5(1, 70, 1.8, 4));

			Console.WriteLine("Strings.StringListToCSV = {0}", Strings.StringListToCSV(new List<string> { "a", "b" }, CsvQuoteStyle.DoubleQuote));
			Console.WriteLine("Strings.VersionString(0x2123) = {0}", Strings.VersionString(0x2123));
			Console.WriteLine("Strings.DicomNameToString(DOE^JANE^MARY) = {0}", Strings.DicomNameToString("DOE^JANE^MARY"));
			Console.WriteLine("Strings.FileSizeToString(1572864) = {0}", Strings.FileSizeToString(1572864));
			// Prints the same Base64 text on every run, because the key is the SHA-256 hash of
			// "key" and the IV is its first 16 bytes.
			Console.WriteLine("AdvancedCryptolol.EncryptString(secret, key, true) = {0}", AdvancedCryptolol.EncryptString("secret", "key", true));
		}
	}
}
