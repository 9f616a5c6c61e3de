using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ZendeRia
{
    /// <summary>
    /// Holds the spectra of one reference check: the white and black reference spectra measured
    /// by the user and the spectra stored by the sensor (from the zip), and compares them.
    /// Everything here is serializable, since the check is mailed as a BinaryFormatter file.
    /// </summary>
    [Serializable]
    public class ReferenceCheck
    {
        public enum ReferenceType
        {
            onDesk, onSPFH
        }

        public enum Result
        {
            NA, passed, failed
        }

        [Serializable]
        public class ReferenceResult
        {
            public Result OverallResult;
            public Result AbsoluteBlack;
            public Result DerivativeBlack;
            public Result AbsoluteWhite;
            public Result DerivativeWhite;
            public Result IntensityExternalWhite;
            public Result IntensityInternalBlack;
            public Result IntegrationTime;
        }

        // Spectra are in percent reflectance.
        public const float IntensityWhiteLimit = 85;   // every value of the stored external white lies above
        public const float IntensityBlackLimit = 15;   // every value of the stored internal dark lies below
        public const float AbsoluteLimit = 5;          // largest difference between measured and stored spectrum
        public const float DerivativeLimit = 0.5f;     // largest change of that difference from one wavelength to the next

        public ReferenceType RefType;

        public ReferenceResult RefResult = new ReferenceResult();

        public SPC WhiteReferenceSpectra = new SPC();
        public SPC BlackReferenceSpectra = new SPC();

        public SPC Sapphire_InternalDark = new SPC();
        public SPC Sapphire_InternalWhite = new SPC();
        public SPC Sapphire_ReflectanceBlack = new SPC();
        public SPC Sapphire_ReflectanceBlackManure = new SPC();
        public SPC Sapphire_ReflectanceDark = new SPC();
        public SPC Sapphire_ReflectanceDarkManure = new SPC();
        public SPC Sapphire_ReflectanceGrey = new SPC();
        public SPC Sapphire_ReflectanceWhite = new SPC();
        public SPC Sapphire_WLStandard = new SPC();

        public SPC Turnstep_InternalDark = new SPC();
        public SPC Turnstep_InternalWhite = new SPC();
        public SPC Turnstep_ReflectanceBlack = new SPC();
        public SPC Turnstep_ReflectanceDark = new SPC();
        public SPC Turnstep_ReflectanceWhite = new SPC();
        public SPC Turnstep_WLStandard = new SPC();

        /// <summary>
        /// Compares the measured reference spectra with the stored ones of the sensor's place
        /// (Turnstep on desk, Sapphire on the SPFH), keeps the result in RefResult and returns it.
        /// </summary>
        public ReferenceResult DoReferenceCheck()
        {
            SPC storedWhite = Sapphire_ReflectanceWhite;
            SPC storedBlack = Sapphire_ReflectanceBlack;
            SPC storedDark = Sapphire_InternalDark;
            if (RefType == ReferenceType.onDesk)
            {
                storedWhite = Turnstep_ReflectanceWhite;
                storedBlack = Turnstep_ReflectanceBlack;
                storedDark = Turnstep_InternalDark;
            }

            ReferenceResult result = new ReferenceResult();
            result.IntensityExternalWhite = toResult(storedWhite.YVals.All(y => y > IntensityWhiteLimit));
            result.IntensityInternalBlack = toResult(storedDark.YVals.All(y => y < IntensityBlackLimit));
            if (WhiteReferenceSpectra.IntegrationTime == null || storedWhite.IntegrationTime == null)
            {
                result.IntegrationTime = Result.NA;
            }
            else
            {
                result.IntegrationTime = toResult(WhiteReferenceSpectra.IntegrationTime == storedWhite.IntegrationTime);
            }

            float[] white = difference(WhiteReferenceSpectra, storedWhite);
            result.AbsoluteWhite = toResult(white.All(d => Math.Abs(d) <= AbsoluteLimit));
            result.DerivativeWhite = toResult(isSmooth(white));
            float[] black = difference(BlackReferenceSpectra, storedBlack);
            result.AbsoluteBlack = toResult(black.All(d => Math.Abs(d) <= AbsoluteLimit));
            result.DerivativeBlack = toResult(isSmooth(black));

            // Integration time may be NA; every other check must have passed.
            bool allpassed = result.AbsoluteBlack == Result.passed && result.DerivativeBlack == Result.passed &&
                result.AbsoluteWhite == Result.passed && result.DerivativeWhite == Result.passed &&
                result.IntensityExternalWhite == Result.passed && result.IntensityInternalBlack == Result.passed &&
                result.IntegrationTime != Result.failed;
            result.OverallResult = toResult(allpassed);

            RefResult = result;
            return result;
        }

        /// <summary>
        /// Measured minus stored spectrum, both interpolated onto the whole wavelengths that lie
        /// inside both spectra.
        /// </summary>
        private static float[] difference(SPC measured, SPC stored)
        {
            float start = (float)Math.Ceiling(Math.Max(measured.XVals[0], stored.XVals[0]));
            float end = (float)Math.Floor(Math.Min(measured.XVals[measured.XVals.Length - 1], stored.XVals[stored.XVals.Length - 1]));
            SPC diff = measured.interpolate(start, end, 1);
            diff.subtract(stored.interpolate(start, end, 1));
            return diff.YVals;
        }

        private static bool isSmooth(float[] values)
        {
            for (int i = 1; i < values.Length; i++)
            {
                if (Math.Abs(values[i] - values[i - 1]) > DerivativeLimit)
                {
                    return false;
                }
            }
            return true;
        }

        private static Result toResult(bool passed)
        {
            return passed ? Result.passed : Result.failed;
        }

        /// <summary>
        /// Lets the BinaryFormatter that opens a result file build only the types a check is made
        /// of; any other type in the file stops the read.
        /// </summary>
        public class ResultFileBinder : SerializationBinder
        {
            private static readonly Type[] CheckTypes =
            {
                typeof(ReferenceCheck), typeof(ReferenceType), typeof(ReferenceResult), typeof(Result),
                typeof(SPC), typeof(SPC.filetype), typeof(SPC.XLabels), typeof(SPC.YLabels), typeof(List<float[]>)
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (!CheckTypes.Contains(type))
                {
                    throw new SerializationException(typeName + " is no part of a reference check.");
                }
                return type;
            }
        }
    }
}
