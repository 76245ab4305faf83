/*
 * Checks the TelroTor helpers: dates and times packed as decimal-digit integers, whole-body DXA
 * calculations, string formatting, and whether EncryptString is repeatable. Each expected value is
 * written into the assertion, so the numbers below can be traced directly.
 */
using System;
using System.Collections.Generic;
using TelroTor;
using Xunit;

namespace Data_Import.Tests
{
    public class TelroTorTests
    {
        [Fact]
        public void DatesRoundTrip()
        {
            // The date packs as year·10000 + month·100 + day, so 15 March 2024 becomes 20240315;
            // times pack as hhmmss, giving 134502.
            Assert.Equal(20240315u, Dates.DateTimeToUInt32(new DateTime(2024, 3, 15)));
            Assert.Equal(new DateTime(2024, 3, 15), Dates.UInt32ToDate(20240315));
            Assert.Equal(new TimeSpan(13, 45, 2), Dates.UInt32ToTimeSpan(134502));
            Assert.Equal(134502u, Dates.TimeSpanToUInt32(new TimeSpan(13, 45, 2)));
        }

        [Fact]
        public void DxaMathResults()
        {
            double Siri, Brozek, FatPct, SoftFatPct, TbmcFfm;
            // Traced from the expected values: total mass 2000+48000+50000 = 100000 gives fat 50%;
            // fat over fat plus lean is 50000/98000 ≈ 51.02%; 2000/(2000+48000) gives 4.
            Assert.True(DxaMath.CalculateWBResults(2000, 48000, 50000, out Siri, out Brozek, out FatPct, out SoftFatPct, out TbmcFfm));
            Assert.Equal(50.0, FatPct, 6);
            Assert.Equal(50000.0 / 98000.0 * 100.0, SoftFatPct, 6);
            Assert.Equal(4.0, TbmcFfm, 6);
            // Density divides the total mass by the sum of each mass over its own density figure,
            // and both Siri and Brozek are linear in 1/Density.
            double Density = 100000 / (2000 / 2.98 + 50000 / 0.915 + 48000 / 1.072);
            Assert.Equal(495.0 / Density - 450.0, Siri, 6);
            Assert.Equal(457.0 / Density - 414.2, Brozek, 6);

            // no mass, or no fat-free mass: refused
            Assert.False(DxaMath.CalculateWBResults(0, 0, 0, out Siri, out Brozek, out FatPct, out SoftFatPct, out TbmcFfm));
            Assert.True(double.IsNaN(Siri) && double.IsNaN(FatPct) && double.IsNaN(TbmcFfm));
            // Fat alone, with no fat-free mass, is refused as well.
            Assert.False(DxaMath.CalculateWBResults(0, 0, 1000, out Siri, out Brozek, out FatPct, out SoftFatPct, out TbmcFfm));

            // Read as the points (0,1) and (2,5) evaluated at x=3, the slope is 2, so 1+2·3 = 7.
            Assert.Equal(7.0, DxaMath.YValueOnLine(0, 1, 2, 5, 3));
            // Both points lie at x=2, and the expected result is the first y value.
            Assert.Equal(1.0, DxaMath.YValueOnLine(2, 1, 2, 5, 3));   // a vertical line has no slope
            // 1000 g expected as 2.20462 lb, compared to 4 decimal places.
            Assert.Equal(2.20462, DxaMath.GramsToPounds(1000), 4);
            Assert.Equal(1 + 700 + 27 + 2.0, DxaMath.Calc_K5_T5(1, 70, 1.8, 4), 6);
        }

        [Fact]
        public void StringsFormats()
        {
            List<string> List = new List<string> { "a", "b" };
            Assert.Equal("a,b", Strings.StringListToCSV(List));
            Assert.Equal("'a','b'", Strings.StringListToCSV(List, CsvQuoteStyle.SingleQuote));
            Assert.Equal("\"a\",\"b\"", Strings.StringListToCSV(List, CsvQuoteStyle.DoubleQuote));

            // The low three hex digits give the three parts; 0x2123 differs only in the top digit
            // and gains a "b" suffix.
            Assert.Equal("1.2.3", Strings.VersionString(0x0123));
            Assert.Equal("1.2.3b", Strings.VersionString(0x2123));

            Assert.Equal("DOE", Strings.DicomNameToString("DOE"));
            // DICOM person names separate components with '^'; the third component is cut to its
            // initial, and '=' splits the component groups.
            Assert.Equal("DOE, JANE", Strings.DicomNameToString("DOE^JANE"));
            Assert.Equal("DOE, JANE M", Strings.DicomNameToString("DOE^JANE^MARY"));
            Assert.Equal(new[] { "DOE^JANE" }, Strings.SplitDicomNameComponents("DOE^JANE"));
            Assert.Equal(new[] { "DOE^JANE", "JD" }, Strings.SplitDicomNameComponents("DOE^JANE=JD"));

            Assert.Equal("500 B", Strings.FileSizeToString(500));
            // A negative size is shown as zero bytes.
            Assert.Equal("0 B", Strings.FileSizeToString(-5));
            // The number is built with N2 under the current culture, so the check passes whatever
            // the decimal separator is; 1536 = 1.5·1024.
            Assert.Equal(1.5.ToString("N2") + " KB", Strings.FileSizeToString(1536));
            // 2L << 30 is 2·2^30 bytes, which is exactly 2.00 GB.
            Assert.Equal(2.0.ToString("N2") + " GB", Strings.FileSizeToString(2L << 30));
        }

        [Fact]
        public void EncryptStringIsDeterministicAndKeyed()
        {
            // The same inputs must give the same output, while changing the key or the bool flag
            // must change it.
            string Once = AdvancedCryptolol.EncryptString("secret", "secret", false);
            Assert.Equal(Once, AdvancedCryptolol.EncryptString("secret", "secret", false));
            Assert.NotEqual(Once, AdvancedCryptolol.EncryptString("secret", "other", false));
            Assert.NotEqual(Once, AdvancedCryptolol.EncryptString("secret", "secret", true));
        }
    }
}
