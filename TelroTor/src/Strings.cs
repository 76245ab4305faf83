/*
 * Formats values as display text by joining string lists into one comma-separated line with
 * optional quoting, turning a packed version number into dotted form, shortening caret-delimited
 * DICOM names, splitting names on equals signs, and scaling byte counts into binary units. The
 * methods share no state.
 */
namespace TelroTor {

	using System;
	using System.Collections.Generic;

	public enum CsvQuoteStyle { None = 0, SingleQuote = 1, DoubleQuote = 2 }

	public static class Strings {
		public static string StringListToCSV(List<string> sl, CsvQuoteStyle style = CsvQuoteStyle.None) {
			string retvalue = string.Empty;
			foreach (string s in sl) {
				// A comma is added only once text has accumulated, so no comma comes before the
				// first item.
				if (retvalue.Length > 0) {
					retvalue += ",";
				}
				if (style == CsvQuoteStyle.DoubleQuote) {
					retvalue += "\"" + s + "\"";
				} else if (style == CsvQuoteStyle.SingleQuote) {
					retvalue += "'" + s + "'";
				} else {
					retvalue += s;
				}
			}
			return retvalue;
		}

		public static string VersionString(uint verno) {
			// The low three nibbles give major.minor.patch; for example, 0x2123 gives 1.2.3, and
			// because the top nibble is 2, the suffix is 'b'.
			string retvalue = string.Format("{0}.{1}.{2}", (verno >> 8) & 0x0f, (verno >> 4) & 0x0f, verno & 0x0f);
			uint revno = 'a' - 1;
			revno += verno >> 12;
			if ((verno & 0xf000) != 0)
				retvalue += ((char)revno).ToString();
			return retvalue;
		}

		/// <summary>
		/// Reduce a DicomName to a string.
		/// </summary>
		/// <param name="DicomName">The first component of a dicom name, if caret delimited</param>
		public static string DicomNameToString(string DicomName) {
			// this will reduce a patient name to a visible string
			if (DicomName.Contains("^")) {
				string[] s = DicomName.Split(new char[] { '^' });
				if (s.Length == 0)
					return DicomName;
				string retvalue = s[0];
				if (s.Length > 1) {
					retvalue += ", " + s[1];
					// The third component adds only its first character as an initial; for
					// example, Doe^John^Q gives Doe, John Q.
					if (s.Length > 2 && s[2].Length>0) {
						retvalue += " " + s[2].Substring(0, 1);
					}
				}
				return retvalue;
			}
			return DicomName;
		}

		public static string[] SplitDicomNameComponents(string FullString) {
			if (!FullString.Contains("=")) {
				return new string[] { FullString };
			}

			return FullString.Split(new char[] { '=' });
		}

		public static string FileSizeToString(long filesize) {
			double val = filesize;
			int stage = 0;
			if (val < 0) val = 0;
			// The value is divided by 1024 until it is under 1024 or the stage reaches petabytes;
			// for example, 1536 reaches stage 1 and gives 1.50 KB.
			while (val >= 1024d && stage < 5) {
				val = val / 1024d;
				++stage;
			}
			string units = "B";
			if (stage == 0) return string.Format("{0:0} {1}", val, units);
			if (stage == 1) units = "KB";
			else if (stage == 2) units = "MB";
			else if (stage == 3) units = "GB";
			else if (stage == 4) units = "TB";
			else if (stage == 5) units = "PB";
			return string.Format("{0:N2} {1}", val, units);
		}
	}
}
