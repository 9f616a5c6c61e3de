/*
 * Runs ReferenceCheck.DoReferenceCheck on spectra that first go through a real .spc write and
 * read, so each check sees data as a loaded file gives it. MatchingCheck builds one check whose
 * Sapphire spectra pass every rule and whose Turnstep spectra fail. The other tests start from
 * that check and change one spectrum or the RefType before calling DoReferenceCheck. The last test
 * sends a finished check through BinaryFormatter with ResultFileBinder and checks that its result
 * and spectra come back.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Xunit;
using ZendeRia;
using static ZendeRia.ReferenceCheck;

namespace ZendeRia.Tests
{
    public class ReferenceCheckTests
    {
        /// <summary>
        /// A spectrum written to a .spc file and read back, as the program gets every spectrum.
        /// </summary>
        private static SPC Spectrum(float first, float step, int count, Func<float, float> value, double? integrationTime = null)
        {
            SPC spectrum = new SPC();
            spectrum.XVals = new float[count];
            spectrum.YVals = new float[count];
            for (int i = 0; i < count; i++)
            {
                spectrum.XVals[i] = first + i * step;
                spectrum.YVals[i] = value(spectrum.XVals[i]);
            }
            spectrum.YValsList.Add(spectrum.YVals);
            if (integrationTime != null)
            {
                // Invariant culture writes 12.5 with a dot whatever culture the thread has; under
                // a culture App can set, such as de-DE, ToString would give a comma.
                spectrum.LogData = "INTEGTIME=" + integrationTime.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) + "\r\n";
            }
            // GetTempFileName creates an empty file, which Write overwrites; the file is deleted
            // once the spectrum has been read back.
            string file = Path.GetTempFileName();
            spectrum.Write(file);
            SPC read = new SPC();
            read.Read(file);
            File.Delete(file);
            return read;
        }

        // The measured spectra lie on whole wavelengths 1100..1200, the stored ones on every
        // second wavelength 1099..1201, so the check interpolates the stored ones.
        private static SPC Measured(Func<float, float> value, double? integrationTime = null)
        {
            return Spectrum(1100, 1, 101, value, integrationTime);
        }

        private static SPC Stored(Func<float, float> value, double? integrationTime = null)
        {
            // Fifty-two points from 1099 in steps of 2 end at 1201, so difference() takes start
            // ceil(max(1100, 1099)) = 1100 and end floor(min(1200, 1201)) = 1200, the whole
            // measured range.
            return Spectrum(1099, 2, 52, value, integrationTime);
        }

        /// <summary>
        /// White and Black rise by 1 over 1100..1200, so a stored spectrum offset by a constant
        /// gives a constant difference and passes the derivative rule.
        /// </summary>
        private static float White(float x) { return 90 + (x - 1100) / 100; }
        private static float Black(float x) { return 5 + (x - 1100) / 100; }
        /// <summary>
        /// Stored points lie on odd wavelengths, where this alternates: 1099 % 4 is 3, giving -2,
        /// and 1101 % 4 is 1, giving 2. After interpolation the difference jumps by about 2 between
        /// neighbouring wavelengths, over DerivativeLimit 0.5, while staying within AbsoluteLimit
        /// 5.
        /// </summary>
        private static float Zigzag(float x) { return x % 4 == 1 ? 2 : -2; }

        /// <summary>
        /// A check on the SPFH whose stored spectra match the measured ones; the Turnstep
        /// spectra are all off, so taking them fails.
        /// </summary>
        private static ReferenceCheck MatchingCheck()
        {
            ReferenceCheck check = new ReferenceCheck();
            check.RefType = ReferenceType.onSPFH;
            check.WhiteReferenceSpectra = Measured(White, 12.5);
            check.BlackReferenceSpectra = Measured(Black);
            // The differences are -1 for white and +1 for black, inside AbsoluteLimit 5. The
            // stored white runs from 91 to 92, above 85, and the internal dark of 3 lies below 15.
            check.Sapphire_ReflectanceWhite = Stored(x => White(x) + 1, 12.5);
            check.Sapphire_ReflectanceBlack = Stored(x => Black(x) - 1);
            check.Sapphire_InternalDark = Stored(x => 3);
            // Offsets of 10 exceed AbsoluteLimit, and a dark of 20 is not below
            // IntensityBlackLimit 15, so taking the Turnstep spectra fails those three rules.
            check.Turnstep_ReflectanceWhite = Stored(x => White(x) + 10, 12.5);
            check.Turnstep_ReflectanceBlack = Stored(x => Black(x) + 10);
            check.Turnstep_InternalDark = Stored(x => 20);
            return check;
        }

        [Fact]
        public void MatchingSpectraPassEveryCheck()
        {
            ReferenceCheck check = MatchingCheck();

            ReferenceResult result = check.DoReferenceCheck();

            // DoReferenceCheck also keeps the returned object in RefResult, and the serialization
            // test reads the result from there.
            Assert.Same(result, check.RefResult);
            Assert.Equal(Result.passed, result.OverallResult);
            Assert.Equal(Result.passed, result.AbsoluteWhite);
            Assert.Equal(Result.passed, result.DerivativeWhite);
            Assert.Equal(Result.passed, result.AbsoluteBlack);
            Assert.Equal(Result.passed, result.DerivativeBlack);
            Assert.Equal(Result.passed, result.IntensityExternalWhite);
            Assert.Equal(Result.passed, result.IntensityInternalBlack);
            Assert.Equal(Result.passed, result.IntegrationTime);
        }

        [Fact]
        public void OnDeskTakesTheTurnstepSpectraAndOnSPFHTheSapphireOnes()
        {
            ReferenceCheck check = MatchingCheck();
            check.RefType = ReferenceType.onDesk;

            ReferenceResult result = check.DoReferenceCheck();

            Assert.Equal(Result.failed, result.AbsoluteWhite);
            Assert.Equal(Result.failed, result.AbsoluteBlack);
            Assert.Equal(Result.failed, result.IntensityInternalBlack);
            check.RefType = ReferenceType.onSPFH;
            // The same instance passes again once RefType is back to onSPFH, so the stored spectra
            // are chosen at each call from RefType.
            Assert.Equal(Result.passed, check.DoReferenceCheck().OverallResult);
        }

        /// <summary>
        /// These are the names of ReferenceResult fields, and each run breaks one rule.
        /// </summary>
        public static TheoryData<string> Faults = new TheoryData<string>
        {
            "AbsoluteWhite", "DerivativeWhite", "AbsoluteBlack", "DerivativeBlack",
            "IntensityExternalWhite", "IntensityInternalBlack", "IntegrationTime",
        };

        [Theory]
        [MemberData(nameof(Faults))]
        public void EachRuleFailsTheCheck(string fault)
        {
            ReferenceCheck check = MatchingCheck();
            switch (fault)
            {
                case "AbsoluteWhite":
                    // A difference of -6 breaks AbsoluteLimit but stays constant, so the
                    // derivative rule still passes.
                    check.Sapphire_ReflectanceWhite = Stored(x => White(x) + 6, 12.5);
                    break;
                case "DerivativeWhite":
                    check.Sapphire_ReflectanceWhite = Stored(x => White(x) + Zigzag(x), 12.5);
                    break;
                case "AbsoluteBlack":
                    check.Sapphire_ReflectanceBlack = Stored(x => Black(x) - 6);
                    break;
                case "DerivativeBlack":
                    check.Sapphire_ReflectanceBlack = Stored(x => Black(x) + Zigzag(x));
                    break;
                case "IntensityExternalWhite":
                    // Both whites at the limit, so only the intensity rule fails.
                    check.WhiteReferenceSpectra = Measured(x => IntensityWhiteLimit, 12.5);
                    check.Sapphire_ReflectanceWhite = Stored(x => IntensityWhiteLimit, 12.5);
                    break;
                case "IntensityInternalBlack":
                    // A value equal to the limit fails, since every value must lie strictly below
                    // 15.
                    check.Sapphire_InternalDark = Stored(x => IntensityBlackLimit);
                    break;
                case "IntegrationTime":
                    // 13 against the measured 12.5 gives failed, since the integration times are
                    // compared for equality only.
                    check.Sapphire_ReflectanceWhite = Stored(x => White(x) + 1, 13);
                    break;
            }

            ReferenceResult result = check.DoReferenceCheck();

            // Every public field of ReferenceResult is checked. The faulted field and
            // OverallResult must be failed and all others passed, so a fault that spills into a
            // second rule is caught. The field name is the assertion message.
            foreach (var field in typeof(ReferenceResult).GetFields())
            {
                Result expected = field.Name == fault || field.Name == "OverallResult" ? Result.failed : Result.passed;
                Assert.True(expected == (Result)field.GetValue(result), field.Name);
            }
        }

        [Fact]
        public void IntegrationTimeIsNAWithoutOneAndTheCheckStillPasses()
        {
            ReferenceCheck check = MatchingCheck();
            // The measured white carries no INTEGTIME, so its IntegrationTime is null and the rule
            // gives NA, which the overall result accepts, since only failed breaks it.
            check.WhiteReferenceSpectra = Measured(White);

            ReferenceResult result = check.DoReferenceCheck();

            Assert.Equal(Result.NA, result.IntegrationTime);
            Assert.Equal(Result.passed, result.OverallResult);
        }

        /// <summary>
        /// DisplayResult.Sendmail serializes the check, MainWindow(file) reads it back, taking only
        /// the types of a check, and writes its spectra as .spc files.
        /// </summary>
        [Fact]
        public void ASentCheckOpensAgainWithItsResultAndSpectra()
        {
            ReferenceCheck check = MatchingCheck();
            check.DoReferenceCheck();
            MemoryStream stream = new MemoryStream();
#pragma warning disable SYSLIB0011
            // BinaryFormatter is marked obsolete, hence the disabled SYSLIB0011 warning. The
            // writer uses no binder; only the reader below restricts the types it builds.
            new BinaryFormatter().Serialize(stream, check);
            stream.Position = 0;
            BinaryFormatter reader = new BinaryFormatter();
            reader.Binder = new ResultFileBinder();
            ReferenceCheck opened = (ReferenceCheck)reader.Deserialize(stream);
            // A file that holds anything else is refused before it is built.
            stream = new MemoryStream();
            // List<string> is not one of ResultFileBinder's types, so BindToType throws
            // SerializationException. The reader and its binder are reused here.
            new BinaryFormatter().Serialize(stream, new System.Collections.Generic.List<string> { "HLRefCheckResult" });
            stream.Position = 0;
            Assert.Throws<System.Runtime.Serialization.SerializationException>(() => reader.Deserialize(stream));
#pragma warning restore SYSLIB0011

            Assert.Equal(ReferenceType.onSPFH, opened.RefType);
            Assert.Equal(Result.passed, opened.RefResult.OverallResult);
            // A spectrum that was never set stays an empty SPC with null XVals and comes back that
            // way.
            Assert.Null(opened.Sapphire_ReflectanceGrey.XVals);
            string file = Path.GetTempFileName();
            // Writing the opened spectrum and reading it anew shows that it still holds its points
            // and its INTEGTIME log line.
            Assert.True(opened.WhiteReferenceSpectra.Write(file));
            SPC white = new SPC();
            white.Read(file);
            File.Delete(file);
            Assert.Equal(check.WhiteReferenceSpectra.XVals, white.XVals);
            Assert.Equal(check.WhiteReferenceSpectra.YVals, white.YVals);
            Assert.Equal(12.5, white.IntegrationTime);
        }
    }
}
