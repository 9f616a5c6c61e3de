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
            spectrum.Comment = "white reference";
            spectrum.LogData = "SERIAL=42\r\nINTEGTIME=12.5\r\n";
            string file = Path.GetTempFileName();

            Assert.True(spectrum.Write(file));
            SPC read = new SPC();
            read.Read(file);
            File.Delete(file);

            Assert.Equal(spectrum.XVals, read.XVals);
            Assert.Equal(new float[] { 91.5f, 92.25f, 90f, 89.75f }, read.YVals);
            Assert.Equal(type, read.type);
            Assert.Equal(spectrum.Date, read.Date);
            Assert.Equal("white reference", read.Comment);
            Assert.Equal(12.5, read.IntegrationTime);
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

            SPC grid = spectrum.interpolate(1000.5f, 1002.5f, 1);

            Assert.Equal(new float[] { 1000.5f, 1001.5f, 1002.5f }, grid.XVals);
            Assert.Equal(new float[] { 0.5f, 2.5f, 6.5f }, grid.YVals);
        }
    }
}
