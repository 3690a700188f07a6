/*
 * Tests the Format and Extentions helpers, each test checking its own values directly against the
 * expected text or numbers. Tests that touch the disk share Folder, a temporary folder unique to
 * each test instance that Dispose removes. Parsing is checked to be invariant and to fall back to
 * the given default, formatting to follow fixed rules, and byte, packing and file helpers to round
 * trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace EvlaLia.Tests
{
    /// <summary>
    /// Format and the Extentions helpers: number, money, size and date text; natural order;
    /// encryption, GZip and directory packing round trips; path helpers.
    /// </summary>
    public class FormatTests : IDisposable
    {
        /// <summary>
        /// The Guid keeps each instance's folder apart from every other test's.
        /// </summary>
        readonly string Folder = Path.Combine(Path.GetTempPath(), "FormatTests." + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            Folder.DeleteDirectory(false);
        }

        #region Numbers

        [Fact]
        public void NumbersParseInvariantAndFallBackToTheDefault()
        {
            Assert.Equal(1.5, Format.ToDouble("1.5", 0));
            // Parsing is invariant, so a comma is not a decimal mark and the default 7 comes back.
            Assert.Equal(7, Format.ToDouble("1,5", 7));
            Assert.Equal(-1, Format.ToInt32("12x", -1));
            Assert.Equal(0, Format.ToInt32(null));
            Assert.Equal(9000000000L, "9000000000".ToInt64());
            // Negative text cannot be an unsigned value, so the default 5 is returned.
            Assert.Equal(5u, Format.ToUInt32("-1", 5));
            // 2147483648 is one past Int32's maximum, so only the Int64 check accepts it.
            Assert.False(Format.IsInt32("2147483648"));
            Assert.True(Format.IsInt64("2147483648"));
        }

        [Fact]
        public void DoublesRoundTripThroughInvariantString()
        {
            var value = 0.1 + 0.2;
            // 0.1 + 0.2 is not exactly 0.3, so this round trip shows the invariant string keeps
            // full double precision.
            Assert.Equal(value, Format.ToDouble(Format.ToInvariantString(value), 0));
            Assert.Equal("-1234567", Format.ToInvariantString(-1234567L));
        }

        [Fact]
        public void PercentsAreFractions()
        {
            Assert.True("5%".IsPercents());
            Assert.False(Format.IsPercents("5"));
            Assert.False(Format.IsPercents("abc%"));
            // Spaces are trimmed and the percent text is divided by 100: -1.5% becomes -0.015.
            Assert.Equal(-0.015, Format.ToPercents(" -1.5% ", 0), 10);
            // Text without a percent sign is not percents, so the default 3 is returned.
            Assert.Equal(3, Format.ToPercents("10", 3));
            Assert.Equal("25%", 50.PercentsOf(200).FormatPercents());
            // A share of zero gives 0% rather than failing.
            Assert.Equal("0%", 5.PercentsOf(0).FormatPercents());
            // 0.12345 is 12.345%, rounded to two decimals as 12.35%.
            Assert.Equal("12.35%", Format.FormatPercents(0.12345));
        }

        [Fact]
        public void CountsGetThousandsSeparators()
        {
            Assert.Equal("1,234,567", Format.FormatCount(1234567));
            // The second argument replaces the comma as the thousands separator.
            Assert.Equal("-1 234", Format.FormatCount(-1234, " "));
            Assert.Equal("999", 999.FormatCount());
        }

        #endregion

        #region Money, sizes and dates

        [Fact]
        public void MoneyGoesIntoTheCurrencyTemplateWithTheSignInFront()
        {
            Assert.Equal("$1,234.50", Format.FormatMoney(1234.5, "${0}"));
            Assert.Equal("-12.50 EUR", (-12.5).FormatMoney("{0} EUR"));
            // The minus sign goes in front of the whole template, ahead of the currency symbol.
            Assert.Equal("-$0.01", Format.FormatMoney(-0.01, "${0}"));
            // -0.001 rounds to zero cents and loses its sign.
            Assert.Equal("$0.00", Format.FormatMoney(-0.001, "${0}"));
        }

        [Fact]
        public void FileSizesUseBinaryUnits()
        {
            Assert.Equal("512 B", Format.FormatFileSize(512));
            // 1536 is 1.5 times 1024; the detailed form keeps two decimals.
            Assert.Equal("1.5 KB", Format.FormatFileSize(1536));
            Assert.Equal("1.50 KB", Format.FormatDetailedFileSize(1536));
            Assert.Equal("10 MB", Format.FormatFileSize(10.Megabytes()));
            // Network speeds use the same binary units: 2 × 1024³ reads as 2 GB.
            Assert.Equal("2 GB", Format.FormatNetworkSpeed(2L * 1024 * 1024 * 1024));
        }

        [Fact]
        public void DatesAreInvariantAndParseBack()
        {
            var date = new DateTime(2024, 1, 2, 13, 4, 5);
            Assert.Equal("2024-01-02", date.ToDateString());
            Assert.Equal("2024-01-02 13:04:05", Format.ToDateTimeString(date));
            Assert.Equal("2024-01-02 13-04-05", date.ToDateTimeString("-"));
            // The date has whole seconds, so the seconds-precision text parses back to the same
            // value.
            Assert.Equal(date, Format.ToDateTime(Format.ToDateTimeString(date), DateTime.MinValue));
            Assert.Equal(DateTime.MinValue, Format.ToDateTime("soon", DateTime.MinValue));
        }

        #endregion

        #region Natural order

        [Fact]
        public void NaturalOrderComparesDigitRunsAsNumbers()
        {
            Assert.Equal(new[] { "T1", "t2", "t10" }, new[] { "t10", "T1", "t2" }.OrderByNatural(x => x));
            Assert.Equal(new[] { "Scheme 2", "Scheme 10" }, new[] { "Scheme 10", "Scheme 2" }.OrderByNatural(x => x));
            // Digit runs compare as numbers, so 10 is greater than 9 and "2.10" sorts after "2.9",
            // unlike in ordinal order.
            Assert.True(Format.NaturalCompareTo("2.10", "2.9") > 0);
            Assert.True("1.0.0.9".NaturalCompareTo("1.0.0.10") < 0);

            var list = new List<string> { "x10", "x9", null };
            Format.NaturalSort(list);
            // NaturalSort orders the list in place, putting null first.
            Assert.Equal(new[] { null, "x9", "x10" }, list);
        }

        #endregion

        #region Bytes

        [Fact]
        public void EncryptionRoundTripsOnlyWithTheSameKey()
        {
            var data = Encoding.UTF8.GetBytes("secret data");
            var encrypted = data.Encrypt("key 1");
            // Past the first 16 bytes the output is not the plain data, and encrypting again with
            // the same key gives different bytes.
            Assert.NotEqual(data, encrypted.Skip(16).Take(data.Length).ToArray());
            Assert.NotEqual(encrypted, data.Encrypt("key 1"));
            Assert.Equal(data, encrypted.Decrypt("key 1"));
            // A wrong key mostly fails the padding check; when it passes by chance, the data stays hidden.
            byte[] opened = null;
            // A wrong key either throws, leaving opened null, or yields bytes other than the data.
            try { opened = encrypted.Decrypt("key 2"); } catch (CryptographicException) { }
            Assert.NotEqual(data, opened);
            Assert.Null(((byte[])null).Decrypt("key 1"));
        }

        [Fact]
        public void StringEncryptionIsBase64AndKeepsNull()
        {
            Assert.Equal("password", "password".Encrypt("k").Decrypt("k"));
            // Text that is not base64 gives null instead of throwing.
            Assert.Null("not base64 !".Decrypt("k"));
            Assert.Null(((string)null).Decrypt("k"));
            Assert.Null(((string)null).Encrypt("k"));
        }

        [Fact]
        public void GZipRoundTripsAndHashesAreHex()
        {
            var data = Encoding.UTF8.GetBytes(string.Concat(Enumerable.Repeat("abc", 1000)));
            var packed = data.CompressGZip();
            // 3000 bytes of repeated text must pack smaller.
            Assert.True(packed.Length < data.Length);
            Assert.Equal(data, packed.DecompressGZip());
            Assert.Null(((byte[])null).DecompressGZip());
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".Md5());
            // Md5 returns hex text, and the string and byte forms agree on the same text.
            Assert.Equal("abc".Md5(), "abc".ToBytes().Md5());
        }

        #endregion

        #region Directories and files

        [Fact]
        public void PackedDirectoryUnpacksToTheSameFiles()
        {
            var source = Folder.CombinePath("Source");
            source.CombinePath("Sub").CreateDirectory().CombinePath("b.txt").WriteAllText("bee");
            source.CombinePath("a.bin").WriteAllBytes(new byte[] { 0, 1, 2 });

            var packed = source.PackDirectory();
            var target = Folder.CombinePath("Target");
            // The packed bytes go through GZip and encryption and back before unpacking, so the
            // packed form survives both layers.
            target.UnpackDirectory(packed.CompressGZip().Encrypt("k").Decrypt("k").DecompressGZip());

            Assert.Equal("bee", target.CombinePath("Sub").CombinePath("b.txt").ReadAllText());
            Assert.Equal(new byte[] { 0, 1, 2 }, target.CombinePath("a.bin").ReadAllBytes());
            // Repacking the unpacked copy gives the same hash, so packing the same files gives the
            // same bytes.
            Assert.Equal(packed.Md5(), target.PackDirectory().Md5());

            target.CombinePath("a.bin").WriteAllBytes(new byte[] { 0, 1, 3 });
            Assert.NotEqual(packed.Md5(), target.PackDirectory().Md5());
            // A missing folder and an empty one pack to the same bytes.
            Assert.Equal(Folder.CombinePath("Missing").PackDirectory().Md5(), Folder.CombinePath("Empty").CreateDirectory().PackDirectory().Md5());
        }

        [Fact]
        public void MissingFilesGiveDefaultsAndMovesReplace()
        {
            var file = Folder.CreateDirectory().CombinePath("x.txt");
            // A missing file reads as null, or as the default given, instead of throwing.
            Assert.Null(file.ReadAllText());
            Assert.Equal("none", Extentions.ReadAllText(file, "none"));
            Assert.Null(file.ReadAllBytes(null));

            file.ReplaceAllText("one");
            file.ReplaceAllText("two");
            Folder.CombinePath("y.txt").WriteAllText("old");
            // MoveFile replaces the existing target, so "old" is gone and only y.txt is left.
            file.MoveFile(Folder.CombinePath("y.txt"));
            Assert.Equal("two", Folder.CombinePath("y.txt").ReadAllText());
            Assert.False(file.FileExists());
            Assert.Equal(new[] { "y.txt" }, Directory.GetFiles(Folder).Select(x => x.FileName()));
        }

        [Fact]
        public void CreatedFileReadsBackThroughOpenRead()
        {
            var file = Folder.CreateDirectory().CombinePath("data.bin");
            using (var writer = file.CreateFile(1.Megabytes()))
            {
                writer.Write(42);
                writer.Write("text");
            }
            using (var reader = file.OpenRead(FileOptions.SequentialScan))
            {
                Assert.Equal(42, reader.ReadInt32());
                Assert.Equal("text", reader.ReadString());
                // End is true once both written values are read, so nothing else was written.
                Assert.True(reader.End);
            }
        }

        [Fact]
        public void MovingADirectoryReportsEveryByte()
        {
            var source = Folder.CombinePath("Data");
            source.CombinePath("Sub").CreateDirectory().CombinePath("b").WriteAllText("12345");
            source.CombinePath("a").WriteAllText("123");
            // 5 bytes in Sub/b plus 3 in a make 8.
            Assert.Equal(8, source.DirectorySize());
            Assert.True(source.CanMoveDirectory(Folder.CombinePath("Moved")));

            long moved = 0;
            // The callback receives sizes that together add up to all 8 bytes moved.
            source.MoveDirectory(Folder.CombinePath("Moved"), size => moved += size);
            Assert.Equal(8, moved);
            Assert.False(source.DirectoryExists());
            Assert.Equal("12345", Folder.CombinePath("Moved").CombinePath("Sub").CombinePath("b").ReadAllText());
        }

        #endregion

        #region Collections and text

        [Fact]
        public void ShiftMovesValuesInPlaceAndFills()
        {
            var values = new double[] { 1, 2, 3, 4 };
            // Shift works in place and returns the same array; a shift of 1 moves values right and
            // fills the emptied first slot with -1.
            Assert.Same(values, values.Shift(1, -1));
            Assert.Equal(new double[] { -1, 1, 2, 3 }, values);
            // A shift of -1 moves values left and fills the emptied last slot: {1,2,3,-1} becomes
            // {2,3,-1,-1}.
            Assert.Equal(new double[] { 2, 3, -1, -1 }, new double[] { 1, 2, 3, -1 }.Shift(-1, -1));
        }

        [Fact]
        public void ListAndTextHelpersStayInRange()
        {
            // MaxSubstring cuts the length to what is left: from 1 it gives "bc", and a start past
            // the end gives "".
            Assert.Equal("bc", "abc".MaxSubstring(1, 8));
            Assert.Equal("", "abc".MaxSubstring(5, 1));
            // An index out of range gives null, or the default given.
            Assert.Null(new[] { "a" }.GetAtOrDefault(-1));
            Assert.Equal("z", new List<string> { "a" }.GetAtOrDefault(1, "z"));
            Assert.Equal(new[] { "a", "b" }, " a,,b ".Trim().SplitWithoutEmptyEntries(','));
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3 } }, new[] { 1, 2, 3 }.Batch(2).ToArray());
            Assert.Equal(new[] { 1, 2 }, new[] { 1, 2, 3 }.TakeButLast());
            // An empty string counts as missing, so the default is used.
            Assert.Equal("x", "".DefaultValue("x"));
            // The first parameter starts with "?" and later ones with "&"; values are escaped, so
            // "@" becomes %40.
            Assert.Equal("/up?email=a%40b.c&x=1", "/up".UrlParam("email", "a@b.c").UrlParam("x", "1"));
        }

        #endregion
    }
}
