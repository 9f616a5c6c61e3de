using System;
using System.IO;
using Xunit;
using ZendeRia;

namespace ZendeRia.Tests
{
    public class SpcTests
    {
        /// <summary>
        /// A spectrum as the program writes it (MainWindow.Writefiles) and reads it back.
        /// </summary>
        [Theory]
        [InlineData(SPC.filetype.SingleFileEvenlySpaced)]
        [InlineData(SPC.filetype.SingleFileUnevenlySpaced)]
        public void WriteThenReadGivesTheSpectrumBack(SPC.filetype type)
        {
            SPC spectrum = new SPC();
            spectrum.type = type;
            spectrum.XVals = new float[] { 1100, 1102, 1104, 1106 };
            spectrum.YVals = new float[] { 91.5f, 92.25f, 90f, 89.75f };
            spectrum.YValsList.Add(spectrum.YVals);
            spectrum.Date = new DateTime(2024, 5, 17, 14, 42, 0);
            // The header holds 130 characters of a longer comment.
            spectrum.Comment = "white reference " + new string('.', 200);
            spectrum.LogData = "SERIAL=42\r\nINTEGTIME=12.5\r\n";
            string file = Path.GetTempFileName();

            // A second write finds the log text as the first one did.
            Assert.True(spectrum.Write(file));
            Assert.True(spectrum.Write(file));
            SPC read = new SPC();
            read.Read(file);
            File.Delete(file);

            Assert.Equal(spectrum.XVals, read.XVals);
            Assert.Equal(new float[] { 91.5f, 92.25f, 90f, 89.75f }, read.YVals);
            Assert.Equal(type, read.type);
            Assert.Equal(spectrum.Date, read.Date);
            Assert.Equal(spectrum.Comment.Substring(0, 130), read.Comment);
            Assert.Equal("SERIAL=42\r\nINTEGTIME=12.5\r\n", read.LogData);
            Assert.Equal(12.5, read.IntegrationTime);
        }

        /// <summary>
        /// Both multifile types with an X array keep every spectrum; the class holds one X array,
        /// so both are written with the common one.
        /// </summary>
        [Theory]
        [InlineData(SPC.filetype.MultiFileUneventlySpacedCommonXArray)]
        [InlineData(SPC.filetype.MultiFileUneventlySpaceUniqueXArray)]
        public void MultifileWithXArrayKeepsEverySpectrum(SPC.filetype type)
        {
            SPC spectrum = new SPC();
            spectrum.type = type;
            spectrum.XVals = new float[] { 1100, 1101, 1103 };
            spectrum.YVals = new float[] { 1, 2, 3 };
            spectrum.YValsList.Add(spectrum.YVals);
            spectrum.YValsList.Add(new float[] { 4, 5, 6 });
            string file = Path.GetTempFileName();

            Assert.True(spectrum.Write(file));
            SPC read = new SPC();
            read.Read(file);
            File.Delete(file);

            Assert.Equal(spectrum.XVals, read.XVals);
            Assert.Equal(spectrum.YValsList, read.YValsList);
        }

        /// <summary>
        /// A second file read into the same instance replaces the first one; a file without a
        /// valid date or with an empty log reads.
        /// </summary>
        [Fact]
        public void ReadingASecondFileReplacesTheFirst()
        {
            SPC first = new SPC();
            first.XVals = new float[] { 1100, 1101, 1102 };
            first.YVals = new float[] { 1, 2, 3 };
            first.YValsList.Add(first.YVals);
            first.LogData = "INTEGTIME=12.5\r\n";
            string firstFile = Path.GetTempFileName();
            first.Write(firstFile);
            SPC second = new SPC();
            second.XVals = new float[] { 1100, 1101, 1102 };
            second.YVals = new float[] { 7, 8, 9 };
            second.YValsList.Add(second.YVals);
            second.LogData = "";
            string secondFile = Path.GetTempFileName();
            Assert.True(second.Write(secondFile));
            byte[] bytes = File.ReadAllBytes(secondFile);
            // fdate, at byte 32 of the header, is zero.
            Array.Clear(bytes, 32, 4);

            SPC read = new SPC();
            read.Read(firstFile);
            read.ReadSpectraFromBytes(bytes);
            File.Delete(firstFile);
            File.Delete(secondFile);

            Assert.Equal(new float[] { 7, 8, 9 }, read.YVals);
            Assert.Single(read.YValsList);
            Assert.Equal(new DateTime(), read.Date);
            Assert.Equal("", read.LogData);
            Assert.Null(read.IntegrationTime);
        }

        [Fact]
        public void ReadSpectraFromBytesRefusesDataItDoesNotHold()
        {
            SPC spectrum = new SPC();
            spectrum.XVals = new float[] { 1100, 1101, 1102 };
            spectrum.YVals = new float[] { 1, 2, 3 };
            spectrum.YValsList.Add(spectrum.YVals);
            string file = Path.GetTempFileName();
            spectrum.Write(file);
            byte[] bytes = File.ReadAllBytes(file);
            File.Delete(file);

            Assert.Throws<InvalidDataException>(() => new SPC().ReadSpectraFromBytes(new byte[511]));
            // The header still says three points, but only two follow it.
            Assert.Throws<InvalidDataException>(() => new SPC().ReadSpectraFromBytes(bytes[..520]));
        }

        /// <summary>
        /// Each grid point lies between the two source points around it.
        /// </summary>
        [Fact]
        public void InterpolateUsesTheSourcePointsAroundEachGridPoint()
        {
            SPC spectrum = new SPC();
            spectrum.XVals = new float[] { 1000, 1001, 1002, 1003, 1004, 1005 };
            spectrum.YVals = new float[] { 0, 1, 4, 9, 16, 25 };
            spectrum.YValsList.Add(spectrum.YVals);
            spectrum.YValsList.Add(new float[] { 0, 2, 4, 6, 8, 10 });

            SPC grid = spectrum.interpolate(1000.5f, 1002.5f, 1);

            Assert.Equal(new float[] { 1000.5f, 1001.5f, 1002.5f }, grid.XVals);
            Assert.Equal(new float[] { 0.5f, 2.5f, 6.5f }, grid.YVals);
            Assert.Equal(new float[] { 1, 3, 5 }, grid.YValsList[1]);
            // A step that float does not hold exactly still gives the whole grid.
            SPC fine = spectrum.interpolate(1001, 1002, 0.1f);
            Assert.Equal(11, fine.YVals.Length);
            Assert.Equal(3f, fine.YValsList[1][5], 3);
        }
    }
}
