using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows;


namespace ZendeRia
{
    /// <summary>
    /// Class the encapsulates the SPC file format
    /// </summary>
    /// <remarks>
    /// Specification for spc files:
    /// SPCHDR Structure, 512 bytes, 1 time, beginning of the file: Most of this is useless at this point,    
    /// field "fnpts" is the number of data points in the file(file will have (fnpts)*4+32 bytes),  
    /// field "fexp" is the multiplier for the Y-axis where the actual value is TwoPowerfexp \* amplitude(assuming floating point data,    
    /// if data is integer-type then value is TwoPowerfexp \* _amplitude/TwoPower32),  
    /// field "fcmnt" is a free-format text string and can be used to store data as well,  
    /// field "flogoff" is an offset (32- bit int, little-byte order, number=bytes) to a special block in the SPC file format  
    ///
    /// For multi-spectrum SPC files, there is a table just at end of the 512 - byte block. It's defined as follows:  
    /// sfsname structure, "1" time for each spectrum in the file,ofst = 512: Table of Single File Subheader Offsets. 
    /// This table begins at offset nTSCSSFO. The number of elements in this table are given by nSS, 
    /// therefore the table size is (nSS + 1) * 4 bytes. This table is an array of nSS long integers(4 bytes each). 
    /// Each long is the byte offset into the file of the three file header structures given below. 
    /// The last integer of this table (which should be the 513 th integer) contains the byte offset to the log block, 
    /// if one is indicated in the file header(the blog field of the file header contains non - zero). 
    /// If there is no log block indicated in the header(the flogoff field of the header is zero), 
    /// then the last element of this table simply contains zero.    
    /// </remarks>
    [Serializable]
    public class SPC
    {
        /// <summary>
        /// The type of SPC File
        /// </summary>
        public enum filetype : int
        {
            /// <summary>
            /// A single spectrum with EvenlySpaced xvals
            /// </summary>
            SingleFileEvenlySpaced = 0,
            /// <summary>
            /// Multiple spectrum with EvenlySpaced xvals
            /// </summary>
            MultiFileEvenlySpaced = 1,
            /// <summary>
            /// A single specturm with UnEvenlySpaced xvals
            /// </summary>
            SingleFileUnevenlySpaced = 2,
            /// <summary>
            /// Multiple specturm with UnEvenlySpaced xvals common to all spectra
            /// </summary>
            MultiFileUneventlySpacedCommonXArray = 3,
            /// <summary>
            /// Multiple spectrum with UnEvenlySpaced xvals seperate per spectra (specular buts data is stored differently)
            /// </summary>
            MultiFileUneventlySpaceUniqueXArray = 4
        };

        /// <summary>
        /// x axis label enum
        /// </summary>
        public enum XLabels : int
        {
            Arbitrary = 0,
            Wavenumber = 1,
            Micrometers = 2,
            Nanometers = 3,
            Seconds = 4,
            Minutes = 5,
            Hertz = 6,
            Kilohertz = 7,
            Megahertz = 8,
            Mass = 9,
            PartsPerMillion = 10,
            Days = 11,
            Years = 12,
            RamanShift = 13,
            ElectronVolts = 14,
            Label_in_fcatxt = 15,
            DiodeNumber = 16,
            Channel = 17,
            Degrees = 18,
            TemperatureF = 19,
            TemperatureC = 20,
            TemperatureK = 21,
            DataPoints = 22,
            Milliseconds = 23,
            Microseconds = 24,
            Nanoseconds = 25,
            Gigahertz = 26,
            Centimeters = 27,
            Meters = 28,
            Millimeters = 29,
            Hours = 30,
            DoubleInterferogram = 255
        };

        /// <summary>
        /// y axis label enum
        /// </summary>
        public enum YLabels : int
        {
            ArbitraryIntensity = 0,
            Interferogram = 1,
            Absorbance = 2,
            KubelkaMunk = 3,
            Counts = 4,
            Volts = 5,
            Degrees = 6,
            Milliamps = 7,
            Millimeters = 8,
            Millivolts = 9,
            Log = 10,
            Percent = 11,
            Intensity = 12,
            RelativeIntensity = 13,
            Energy = 14,
            NOTUSED = 15,
            Decibel = 16,
            TemperatureF = 19,
            TemperatureC = 20,
            TemperatureK = 21,
            IndexOfRefraction = 22,
            ExtinctionCoefficient = 23,
            Real = 24,
            Imaginary = 25,
            Complex = 26,
            Transmission = 128,
            Reflectance = 129,
            Arbitrary = 130,
            Emission = 131
        };

        /// <summary>
        /// Stuct for the posn and size of each spectrum/interferogram for the multifile format
        /// </summary>
        public struct SSFSTC
        {
            public uint ssfposn; // Starting position
            public uint ssfsize; // Size of this spectrum in bytes
            public float ssftime; // Time of spectrum acquisition
        };

        /// <summary>
        /// The SPC Header
        /// </summary>
        public struct SPCHDR
        {
            /// <summary>
            /// Field order and widths add up to exactly 512 bytes under default sequential layout,
            /// with char arrays marshalled as single ANSI bytes. Write and ReadSpectraFromBytes
            /// copy exactly 512, so adding, removing or resizing a field breaks both.
            /// </summary>
            public byte ftflgs;			    // File Type flags. These bits are used a "0" indicates not-true. 

            public byte fversn;             // Version #, Note: fversn 0x4B = 75 is newest LABCALC/ GRAMS program can support: new-LSB 1st Z start & end floats.

            public byte fexper;			    // Instrument technique code: 8 (0x08) is for other S.S._may change!

            public byte fexp;			    // Fraction scaling exponent integer (80h=float) or Unused. Fexp = 128 for floats.

            public uint fnpts;			    // Integer number of points in file (else 0).

            public double ffirst;			// Floating X coordinate of first point.

            public double flast;			// Floating X coordinate of last point.

            public uint fnsub;			    // Integer number of Y points(if TGRAM = Z axis units or 0)

            public byte fxtype;			    // Reserved flag or FCGRAM X-Axis Units Type

            public byte fytype;			    // Reserved flag or FCGRAM Y-Axis Units Type

            public byte fztype;			    // Reserved flag or FCGRAM Z-Axis Units Type

            public byte fpost;			    // Posting disposition (UIC-defined).

            public uint fdate;			    // Date/Time LSB: min:5, hour:5, day:5, month:4, year:12

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public char[] fres;	        // 9 bytes reserved (old user-defined file name)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public char[] fsource;			// 9 byte file Source Instrument ID(Serial #).

            public ushort fpeakpt;			// Peak Point number for interferogram (0=not known)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public float[] fspare;					// 8 Spare bytes Old LABCALC work area (8 floats)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 130)]
            public char[] fcmnt;			// 130 byte null-term Comment (In new files, fcmnt[129] =LSB of subfile ptr.)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public char[] fcatxt;			// 30 char null-term. axis text (If char only, user-defined.)

            public uint flogoff;			// File offset to Log Block or 0.

            public uint fmods;			    // File Modification flag (F_Mods, INT bitfield flags as above!)

            public byte fprocs;			    // Processing code (GRAMS)

            public byte flevel;			    // Calibration level plus one (GRAMS)

            public ushort fsampin;			// Sub - method sample injection number (1 = first) (Data Collection)

            public float ffactor;			// Floating data multiplier concentration factor (Ctx)

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 48)]
            public char[] fmethod;	        // 48 character null-term Method name text (Data Collection)

            public float fzinc;			    // Z subfile increment (0 = use 1st Z value in SSFPOS array)

            public uint fwplanes;			// Number of w planes; f4d file =2D; this =0 in normal files.

            public float fwinc;			    // W axis floating incr.; 0 = use 1 st Z value in SSWPOS.

            public byte fwtype;			    // W planes Units Code; see Z axis codes for reference.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 187)]
            public char[] freserv;	        // 187 reserved BYTES; needed to fill 512 header size, and user def. text

        };


        /// <summary>
        /// Sub Header
        /// 32 bytes
        /// at the beginning of each spectrum/interferogram
        /// </summary>
        public struct SUBHDR
        {
            /// <summary>
            /// Marshals to 32 bytes, the size Write, get_lof and ReadSpectraFromBytes reserve per
            /// subheader.
            /// </summary>
            public byte subflgs;			// 1 flag bits for SubFile
            
            public byte subexp;			    // exponent for sub-file's Y values (80h = floating Y)
            
            public ushort subindx;			// integer index no. of this SubFile (0=first) (older 1st is at 1)
            
            public float subtime;			// floating Z - value for this subfile (Time, etc.)
            
            public float subnext;			// Z-axis value for the next subfile in the file.
            
            public float subnois;			// Floating peak pick noise level if high byte nonzero, else 0
            
            public uint subnpts;			// integer number of X (and Y) values present if not in main hdr.
            
            public uint subscan;			// integer number of co-added scans (or 0, if not known)
            
            public float subwlevel;			// floating W-axis value (if fwplanes was = 0, else not-implemented plane number)
            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public char[] subresv;	        // 4 byte reserved area
        };

        /// <summary>
        /// 64 bytes log struct
        /// Follows data block in file
        /// </summary>
        public struct LOGSTC
        {
            /// <summary>
            /// Five uints plus 44 single-byte chars make the 64 bytes reserved for the log block.
            /// </summary>
            public uint logsizd;			// log block size actually written.  may be zero.

            public uint logsizm;			// log block max size, bytes

            public uint logtxto;			// offset from beginning of log block to text.

            public uint logbins;            // pad idl long to match IEEE 8 byte doubles

            public uint logdsks;			// Fraction full (to nearest 1/32 nd) of the disk when this file 
            // was written.If there were multiple disks used for a multifile spectrum, 
            // this is the fraction full of the last disk required
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 44)]
            public char[] logspar;	// spare
        };

        /// <summary>
        /// 512 byte old spc header
        /// </summary>
        public struct OSPCHDR
        {
            public byte oftflgs;			// as SPC.Header (see #defines below)

            public byte oversn;			// new = 4Bh, old = 4Dh

            public short oexp;              // number exponent for all Y values. =0x80 if floats.

            public float onpts;			// Same as Fnpts (see above)

            public float ofirst;			// Same as ffirst (see above)

            public float olast;			// Same as flast (see above)

            public byte oxtype;			// new-see  #defines below

            public byte oytype;			// new-see  #defines below

            public ushort oyear;			// year collected-no Y2K problem

            public byte omonth;			// month collected

            public byte oday;			// day of month

            public byte ohour;			// hour in 24h format

            public byte ominute;			// minutes

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public char[] ores;	        //  Old program reserved area (Status in secs & seq #.

            public ushort opeakpt;			// Peak point number for pushbroom IR ifgms.

            public ushort onscans;			// number of co-added scans for this IR (pushbroom) ifgm.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
            public float[] ospare;	        // unused array of 7 floats (28 bytes) for PC - 486 alignment.

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 130)]
            public char[] ocmnt;			// user comment string area

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public char[] ocatxt;			// multiline category text if char = NULL

            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public char[] osubh1;			// subheader of single - subfile (not used).

        };

        /// <summary>
        /// This chooses both the ftflgs byte and the layout in Write and get_lof.
        /// </summary>
        public filetype type;

        public float[] XVals;

        /// <summary>
        /// Shares its array with YValsList[0] after a read but is a separate copy after
        /// interpolate.
        /// </summary>
        public float[] YVals;

        public XLabels XLabel;

        public YLabels YLabel;

        public string LogData;

        /// <summary>
        /// Set only from an INTEGTIME= log line when reading; interpolate does not copy it.
        /// </summary>
        public double? IntegrationTime;
        
        /// <summary>
        /// Write and both header builders take counts and values from this list, not from YVals.
        /// </summary>
        public List<float[]> YValsList = new List<float[]>();

        public DateTime Date = new DateTime();

        public string Comment = string.Empty;

        public bool Write(string file)
        {

            bool output = false;
            UInt32 logoff = 0;
            uint lof = get_lof(out logoff);
            int i = 0;
            // FileBytes is sized once from get_lof, so every byte written below must follow the
            // layout get_lof counted. A type laid out differently there would overrun the array or
            // leave zero bytes at the end.
            byte[] FileBytes = new byte[(int)lof];
            SPCHDR header = get_header_data(logoff);
            SUBHDR subheader;
            IntPtr bufferheader = Marshal.AllocHGlobal(512);
            Marshal.StructureToPtr(header, bufferheader, true);
            Marshal.Copy(bufferheader, FileBytes, i, 512);
            Marshal.FreeHGlobal(bufferheader);
            i += 512;

            IntPtr bufferSubheader;

            //set Y vals
            switch (type)
            {
                case filetype.SingleFileEvenlySpaced:
                    subheader = get_subheader_data(0);
                    bufferSubheader = Marshal.AllocHGlobal(32);
                    Marshal.StructureToPtr(subheader, bufferSubheader, true);
                    Marshal.Copy(bufferSubheader, FileBytes, i, 32);
                    Marshal.FreeHGlobal(bufferSubheader);
                    i += 32;
					int yIndex = 0;
					// BitConverter uses the machine's byte order, so the floats are little-endian
					// only on little-endian hosts.
					while (yIndex < this.YValsList[0].Length)
					{
						Array.Copy(BitConverter.GetBytes(this.YValsList[0][yIndex]), 0, FileBytes, i, 4);
						i += 4;
						yIndex++;
					}
                    break;
                case filetype.SingleFileUnevenlySpaced:
                case filetype.MultiFileUneventlySpacedCommonXArray:
                case filetype.MultiFileUneventlySpaceUniqueXArray:
					// The X array goes before the subheader, which is where ReadSpectraFromBytes
					// looks for it. The multifile types share this one X array and then lay out
					// their spectra as MultiFileEvenlySpaced does.
					int xIndex = 0;
					while (xIndex < this.XVals.Length)
					{
						Array.Copy(BitConverter.GetBytes(this.XVals[xIndex]), 0, FileBytes, i, 4);
						i += 4;
						xIndex++;
					}
                    if (type != filetype.SingleFileUnevenlySpaced)
                    {
                        goto case filetype.MultiFileEvenlySpaced;
                    }
                    subheader = get_subheader_data(0);
                    bufferSubheader = Marshal.AllocHGlobal(32);
                    Marshal.StructureToPtr(subheader, bufferSubheader, true);
                    Marshal.Copy(bufferSubheader, FileBytes, i, 32);
                    Marshal.FreeHGlobal(bufferSubheader);
                    i += 32;
					int unevenYIndex = 0;
					while (unevenYIndex < this.YValsList[0].Length)
					{
						Array.Copy(BitConverter.GetBytes(this.YValsList[0][unevenYIndex]), 0, FileBytes, i, 4);
						i += 4;
						unevenYIndex++;
					}
                    break;
                case filetype.MultiFileEvenlySpaced:
					int spectrumIndex = 0;
					while (spectrumIndex < this.YValsList.Count)
					{
						subheader = get_subheader_data((ushort)spectrumIndex);
                        bufferSubheader = Marshal.AllocHGlobal(32);
                        Marshal.StructureToPtr(subheader, bufferSubheader, true);
                        Marshal.Copy(bufferSubheader, FileBytes, i, 32);
                        Marshal.FreeHGlobal(bufferSubheader);
                        i += 32;
						int pointIndex = 0;
						while (pointIndex < this.YValsList[spectrumIndex].Length)
						{
							Array.Copy(BitConverter.GetBytes(this.YValsList[spectrumIndex][pointIndex]), 0, FileBytes, i, 4);
							i += 4;
							pointIndex++;
						}
						spectrumIndex++;
					}
                    break;
                default:
                    break;
            }

            //set log data

            LOGSTC lgst = get_log_block_data();
            IntPtr loghader = Marshal.AllocHGlobal(64);
            Marshal.StructureToPtr(lgst, loghader, true);
            Marshal.Copy(loghader, FileBytes, i, 64);
            Marshal.FreeHGlobal(loghader);
            i += 64;

            if (this.LogData != null)
            {
				// get_lof and get_log_block_data counted one byte more than the text, so the final
				// byte of the file stays zero and ends the text.
				char[] logChars = this.LogData.ToCharArray();
				int charIndex = 0;
				while (charIndex < logChars.Length)
				{
					// Convert.ToByte throws OverflowException for characters above 255. That
					// happens outside the try, so Write throws rather than returning false.
					FileBytes[i] = Convert.ToByte(logChars[charIndex]);
					i++;
					charIndex++;
				}
            }

            // Only the file write itself is guarded, and only its failure turns into a false
            // return.
            try
            {
                using (FileStream fs = new FileStream(file, FileMode.Create, System.IO.FileAccess.Write))
                {
                    fs.Write(FileBytes, 0, FileBytes.Length);

                }
                output = true;
            }
            catch
            {
                output = false;
            }



            return output;

        }

        /// <summary>
        /// subtract the given spectrum from the current spectrum
        /// </summary>
        /// <param name="subspec">the spectrum to subtract</param>
        public void subtract(SPC subspec)
        {
			int index = 0;
			while (index < this.YVals.Length)
			{
				// Works element by element over this spectrum's length. A shorter subspec throws
				// IndexOutOfRangeException, and the tail of a longer one is ignored. After a read,
				// YVals is YValsList[0], so the change reaches Write. After interpolate it is a
				// separate copy, and Write does not see it.
				this.YVals[index] = this.YVals[index] - subspec.YVals[index];
				index++;
			}
        }

        /// <summary>
        /// Creates an interpolated spectrum
        /// </summary>
        /// <param name="start">starting wavelength</param>
        /// <param name="end">ending wavelenght</param>
        /// <param name="stepsize">stepsize</param>
        /// <returns>interpolated spectrum</returns>
        public SPC interpolate(float start, float end, float stepsize)
        {
            SPC outspec = new SPC();

            // The number of steps is rounded, since a step that float does not hold exactly, such
            // as 0.1, leaves it a little off a whole number. Any failed check returns an SPC with
            // null XVals and YVals and an empty YValsList.
            if ((end > start) && (Math.Abs((end - start) / stepsize - Math.Round((end - start) / stepsize)) < 0.001))
            {

                // Both ends are counted: (2500 - 1100) / 2 + 1 = 701 points.
                int NPTS = (int)Math.Round((end - start) / stepsize) + 1;

                float[] XVars = new float[NPTS];

                outspec.XVals = new float[NPTS];

                outspec.YVals = new float[NPTS];

                outspec.LogData = this.LogData;

                outspec.type = this.type;

                outspec.XLabel = this.XLabel;

                outspec.YLabel = this.YLabel;

                outspec.Comment = this.Comment;

                outspec.Date = this.Date;

				for (int k = 0; k < NPTS; k++) {
					// Each grid value is start + k*stepsize rather than a running sum, so rounding
					// error does not build up along the grid.
					XVars[k] = start + stepsize * k;
				}
				Array.Copy(XVars, outspec.XVals, NPTS);

				// One output spectrum is produced per entry in YValsList, all on the same grid.
				for (int i = 0; i < this.YValsList.Count; i++)
				{
					float[] outtmp = new float[NPTS];
					float nearest;
					int j = 0;
					while (j < XVars.Length)
					{
						// Exact float equality; a grid value that differs from a source x only by
						// rounding goes through interpolation instead.
						if (this.XVals.Contains(XVars[j]))
						{
							int match = Array.FindIndex(this.XVals, (float d) => d == XVars[j]);
							outtmp[j] = this.YValsList[i][match];
						}
						else
						{
							// Ties go to the earlier x value because orderby is stable. An empty
							// XVals makes First throw.
							nearest = (from p in this.XVals
                                               select new { p, difference = Math.Abs(p - XVars[j]) } into x
                                               orderby x.difference
                                               select x).First().p;
							// FindIndex returns the first position holding that value, so
							// duplicate x values always resolve to the earliest one.
							int index = Array.FindIndex(this.XVals, (float d) => d == nearest);
							if (index == 0)
							{
								if (XVars[j] < this.XVals[0])
								{
									// Grid points below the first source x get 0 rather than an
									// extrapolated value.
									outtmp[j] = 0f;
								}
								else
								{
									// Two-point linear form between x0 and x1: y0*(x - x1)/(x0 -
									// x1) + y1*(x - x0)/(x1 - x0). With x0 1000, y0 0.2, x1 1002,
									// y1 0.4 and x 1001 it gives 0.1 + 0.2 = 0.3. The branch
									// choices assume XVals ascend.
									outtmp[j] = this.YValsList[i][index] * (XVars[j] - this.XVals[index + 1]) / (this.XVals[index] - this.XVals[index + 1]) + this.YValsList[i][index + 1] * (XVars[j] - this.XVals[index]) / (this.XVals[index + 1] - this.XVals[index]);
								}
							}
							else
							{
								// The last source x pairs with the one before it, also for grid points past it.
								if (index == this.XVals.Length - 1)
								{
									outtmp[j] = this.YValsList[i][index - 1] * (XVars[j] - this.XVals[index]) / (this.XVals[index - 1] - this.XVals[index]) + this.YValsList[i][index] * (XVars[j] - this.XVals[index - 1]) / (this.XVals[index] - this.XVals[index - 1]);
								}
								else
								{
									// The target lies below its nearest sample, so the pair used
									// is index - 1 and index.
									if (XVars[j] - this.XVals[index] < 0f)
									{
										outtmp[j] = this.YValsList[i][index - 1] * (XVars[j] - this.XVals[index]) / (this.XVals[index - 1] - this.XVals[index]) + this.YValsList[i][index] * (XVars[j] - this.XVals[index - 1]) / (this.XVals[index] - this.XVals[index - 1]);
									}
									else
									{
										if (index < this.XVals.Length - 1)
										{
											outtmp[j] = this.YValsList[i][index] * (XVars[j] - this.XVals[index + 1]) / (this.XVals[index] - this.XVals[index + 1]) + this.YValsList[i][index + 1] * (XVars[j] - this.XVals[index]) / (this.XVals[index + 1] - this.XVals[index]);
										}
										else
										{
											outtmp[j] = 0f;
										}
									}
								}
							}
						}
						j++;
					}
					// Only the first output spectrum is copied into YVals, and the copy is a
					// separate array from YValsList[0].
					if (i == 0)
					{
						Array.Copy(outtmp, outspec.YVals, NPTS);
					}
					outspec.YValsList.Add(outtmp);
				}
            }
            return outspec;

        }

        /// <summary>
        /// Defines the log block on SPC files. Just pads it to be the right size
        /// </summary>
        /// <returns>the log block structor</returns>
        LOGSTC get_log_block_data()
        {
            // Both sizes count the text and its terminating zero, as get_lof does.
            LOGSTC lgstc = new LOGSTC();

            if (this.LogData != null)
            {
                // logsizd counts the 64-byte block plus the text and its zero, and logsizm rounds
                // that up to a multiple of 4096. 100 characters give 165 and 4096; 4100
                // characters give 4165 and 8192.
                lgstc.logsizd = (uint)(64 + this.LogData.Length + 1);
                lgstc.logsizm = (uint)(4096 * Math.Ceiling((64 + this.LogData.Length + 1) / 4096.0));
            }
            else
            {
                lgstc.logsizd = 64;
                lgstc.logsizm = 4096;
            }

            // Text starts right after the 64-byte block. logbins stays 0, and the reader takes
            // text from flogoff + 64 + logbins, so the two agree.
            lgstc.logtxto = 64;

            lgstc.logdsks = 0;

            lgstc.logspar = new char[44];

            return lgstc;
        }

        /// <summary>
        /// defines the header for the .spc file
        /// </summary>
        /// <param name="logoff">offset to the special log block</param>
        /// <returns>the SPC header</returns>
        SPCHDR get_header_data(UInt32 logoff)
        {
            SPCHDR hdr = new SPCHDR();

            // MultiFileEvenlySpaced gets 0x00, and MultiFileUneventlySpaceUniqueXArray the 0x94 of
            // the common X array, the only one this class holds.
            hdr.ftflgs = getFileType(type);

            hdr.fversn = 0x4B;

            hdr.fexper = 0;

            // 0x80 marks the Y values as floats, matching the raw float bytes Write emits.
            hdr.fexp = 0x80;

            // ReadSpectraFromBytes steps through subfiles by this count, so every spectrum must
            // have the length of the first. XVals must be non-empty even for evenly spaced files,
            // because ffirst and flast come from it.
            hdr.fnpts = (uint)YValsList[0].Length;

            hdr.ffirst = XVals[0];

            hdr.flast = XVals[XVals.Length - 1];

            hdr.fnsub = (uint)YValsList.Count;

            hdr.fxtype = (byte)this.XLabel;

            hdr.fytype = (byte)this.YLabel;

            hdr.fztype = 0;

            hdr.fpost = 0;

            hdr.fdate = getDate(Date);

            hdr.fres = new char[9];

            // Exactly nine characters with no terminating null fill the field.
            hdr.fsource = new char[9] { 'N', 'I', 'R', '-', 'T', 'O', 'O', 'L', 'S' };

            hdr.fpeakpt = 0;

            hdr.fspare = new float[8];

            hdr.fcmnt = new char[130];
            // A comment longer than 130 characters is cut to 130, and one of 130 leaves no
            // terminating null.
            for (int i = 0; i < this.Comment.Length && i < hdr.fcmnt.Length; i++)
            {
                hdr.fcmnt[i] = this.Comment[i];
            }
            hdr.fcatxt = new char[30];


            hdr.flogoff = logoff;

            hdr.fmods = 0;

            hdr.fprocs = 0;
            hdr.flevel = 0;
            hdr.fsampin = 0;
            hdr.ffactor = 0;
            hdr.fmethod = new char[48];
            hdr.fzinc = 0;
            hdr.fwplanes = 0;
            hdr.fwinc = 0;
            hdr.fwtype = 0;

            hdr.freserv = new char[187]; 



            return hdr;





        }

        /// <summary>
        /// creates the spc sub header
        /// </summary>
        /// <param name="subindex">index of the subheader</param>
        /// <returns>the sub header</returns>
        SUBHDR get_subheader_data(ushort subindex)
        {
            SUBHDR shdr = new SUBHDR();

            shdr.subflgs = getFileType(type);

            // 128 (0x80) marks float Y values, as fexp does in the main header.
            shdr.subexp = 128;

            shdr.subindx = subindex;

            shdr.subtime = 0;

            shdr.subnext = 0;

            shdr.subnois = 0;

            // Each subheader records its own spectrum's length, but the reader uses fnpts instead.
            shdr.subnpts = (uint)YValsList[subindex].Length;

            shdr.subscan = 0;

            shdr.subwlevel = 0;

            shdr.subresv = new char[4];


            return shdr;
        }

        /// <summary>
        /// get the length of the file in bytes
        /// </summary>
        /// <param name="logoff">offset to the log data</param>
        /// <returns>the file length in bytes</returns>
        UInt32 get_lof(out UInt32 logoff)
        {
            UInt32 lof = 0x00000000;
            // Layout: the 512-byte header; for uneven data, the X array; a 32-byte subheader plus
            // 4 bytes per Y value for each spectrum; then the 64-byte log block and its text. One
            // evenly spaced spectrum of 700 points with no log gives logoff 512 + 32 + 2800 = 3344
            // and 3408 in total.
            lof += 512;
            switch (type)
            {

                case filetype.SingleFileEvenlySpaced:
                    lof += 32;
                    lof += (uint)(YValsList[0].Length * 4);
                    break;
                case filetype.SingleFileUnevenlySpaced:
                case filetype.MultiFileUneventlySpacedCommonXArray:
                case filetype.MultiFileUneventlySpaceUniqueXArray:
                    lof += (uint)(XVals.Length * 4);
                    if (type != filetype.SingleFileUnevenlySpaced)
                    {
                        goto case filetype.MultiFileEvenlySpaced;
                    }
                    lof += 32;
                    lof += (uint)(YValsList[0].Length * 4);
                    break;
                case filetype.MultiFileEvenlySpaced:
                    for (int i = 0; i < YValsList.Count; i++)
                    {
                        lof += 32;
                        lof += (uint)(YValsList[i].Length * 4);
                    }
                    break;
                default:
                    break;
            }



            // The log block starts where the data ends, and this value becomes flogoff.
            logoff = lof; //offset for the log block

            if (LogData != null)
            {
                // One byte more than the text, which Write leaves zero to end it.
                lof += (uint)(64 + LogData.Length + 1);
            }
            else
            {
                lof += 64;
            }

            return lof;
        }

        /// <summary>
        /// unpacks an SPC file from the specified file path
        /// </summary>
        /// <param name="file">path to the SPC file</param>
        public void Read(string file)
        {
            Byte[] ByteArray;
            using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read))
            {
                // The cast limits files to the int range.
                Int32 length = (Int32)fs.Length;
                ByteArray = new Byte[length];
                Int32 bytesRead;
                Int32 index = 0;
                // FileStream.Read may return fewer bytes than asked, so this loops until it
                // returns 0.
                while ((bytesRead = fs.Read(ByteArray, index, length - index)) > 0)
                {
                    index += bytesRead;
                }
                fs.Close();
            }
            ReadSpectraFromBytes(ByteArray);
        }

        /// <summary>
        /// Read spectra from raw bytes.
        /// </summary>
        /// <param name="ByteArray">Raw bytes</param>
        public void ReadSpectraFromBytes(byte[] ByteArray)
        {
            if (ByteArray == null || ByteArray.Length < 512)
            {
                throw new InvalidDataException("SPC data is shorter than the 512 byte header.");
            }
            IntPtr p = Marshal.AllocHGlobal(512 + 12);
            Marshal.Copy(ByteArray, 0, p, 512);
            SPCHDR header = (SPCHDR)Marshal.PtrToStructure(p, typeof(SPCHDR));
            Marshal.FreeHGlobal(p);
            // The product is taken in long so a huge fnpts cannot wrap and pass the check. Only
            // the size of one point block is checked here; subfiles are checked further down.
            if ((long)header.fnpts * 4 > ByteArray.Length - 512)
            {
                throw new InvalidDataException("SPC point count exceeds the data length.");
            }
            // Nothing of a file read before into this instance stays.
            YValsList = new List<float[]>();
            LogData = null;
            IntegrationTime = null;
            type = getFileType(header.ftflgs);
            Date = getDate(header.fdate);
            XLabel = getXLabel(header.fxtype);
            YLabel = getYLabel(header.fytype);
            Comment = getComment(header.fcmnt);
            
            //populate a list of xvalues
            XVals = new float[header.fnpts];
            int startPos = 0;
            if (type == filetype.SingleFileEvenlySpaced)
            {
                for (int i = 0; i < header.fnpts; i++)
                {
                    // Spacing is rebuilt from ffirst, flast and fnpts: 1100, 2500 and 701 points
                    // give a step of 2, so XVals[3] is 1106. With fnpts 1 the division is 0/0 and
                    // XVals[0] is NaN.
                    XVals[i] = (float)header.ffirst + i * ((float)header.flast - (float)header.ffirst) / (((float)header.fnpts) - 1);                    
                }
                startPos = 512;
            }
            else
            {
                int indx = 0;
                // Files flagged 0x80 or 0x94 are read with the X array right after the header and
                // before the subheader, matching Write's uneven layout.
                for (int i = 512; i < (512 + header.fnpts * 4); i += 4)
                {
                    XVals[indx] = BitConverter.ToSingle(ByteArray, i);
                    indx++;
                }
                startPos = 512 + (int)header.fnpts * 4;
            }
            
            IntPtr p2 = Marshal.AllocHGlobal(32);
            // The 32-byte subheader is not covered by the length checks, so data ending before it
            // makes Marshal.Copy throw. Only the first subheader is read.
            Marshal.Copy(ByteArray, startPos, p2, 32);
            SUBHDR subheader = (SUBHDR)Marshal.PtrToStructure(p2, typeof(SUBHDR));
            Marshal.FreeHGlobal(p2);
            int startPos2 = startPos + 32;
            for (int j = 0; j < header.fnsub;j++ )
            {
                
                // A fresh array is needed for each subfile, because YValsList keeps references to
                // them.
                YVals = new float[header.fnpts];

                // Every subfile is taken to hold fnpts points after its own 32-byte subheader;
                // subnpts is not consulted. For evenly spaced data with fnpts 700, subfile 0
                // starts at 544 and subfile 1 at 544 + 2800 + 32 = 3376. Longs keep the sum from
                // wrapping before the bounds check.
                long startPositionLong = startPos2 + ((long)header.fnpts * 4 * j) + (j * 32L);
                long endPositionLong = startPositionLong + ((long)header.fnpts * 4);
                if (endPositionLong > ByteArray.Length)
                {
                    throw new InvalidDataException("SPC subfile exceeds the data length.");
                }
                int startPosition = (int)startPositionLong;
                int endPosition = (int)endPositionLong;
                int k = 0;
                for (int i = startPosition; i < endPosition; i += 4)
                {
                    YVals[k] = BitConverter.ToSingle(ByteArray, i);
                    k++;
                }
                YValsList.Add(YVals);
            }
            
            // Checked in long so a large flogoff cannot wrap past the bound.
            if ((long)header.flogoff + 64 > ByteArray.Length)
            {
                throw new InvalidDataException("SPC log block offset exceeds the data length.");
            }

            IntPtr p3 = Marshal.AllocHGlobal(64);

            Marshal.Copy(ByteArray, (int)header.flogoff, p3, 64);

            LOGSTC logdata = (LOGSTC)Marshal.PtrToStructure(p3, typeof(LOGSTC));

            Marshal.FreeHGlobal(p3);

            // A flogoff of zero means the file has no log block.
            if (header.flogoff != 0 && logdata.logsizd != 0)
            {
                // Text starts 64 + logbins bytes into the block. With flogoff 3344, logsizd 164
                // and logbins 0, 100 bytes are read from 3408. The length is clamped between 0 and
                // the bytes left.
                long logStart = (long)header.flogoff + 64 + logdata.logbins;
                if (logStart < ByteArray.Length)
                {
                    long logLength = Math.Min(Math.Max((long)logdata.logsizd - 64 - logdata.logbins, 0L), ByteArray.Length - logStart);

                    // The extra byte holds a terminating zero so PtrToStringAnsi stops at the
                    // block end. It also stops at any earlier zero byte, such as the last one
                    // Write leaves.
                    IntPtr p4 = Marshal.AllocHGlobal((int)logLength + 1);

                    Marshal.Copy(ByteArray, (int)logStart, p4, (int)logLength);
                    Marshal.WriteByte(p4, (int)logLength, 0);
                    LogData = Marshal.PtrToStringAnsi(p4);

                    Marshal.FreeHGlobal(p4);

                    // A missing line or an unparsable number is ignored, and IntegrationTime stays
                    // null.
                    try
                    {
                        var logLines = LogData.Split(new[] { "\r\n" }, StringSplitOptions.None).ToList();

                        // Substring(10) skips the 10 characters of "INTEGTIME=", so the value
                        // comes out right only when the line begins with that key;
                        // "INTEGTIME=12.5" gives 12.5. Lines are split on CRLF only, and invariant
                        // culture keeps "." as the decimal separator.
                        IntegrationTime = double.Parse(logLines.First(X => X.Contains("INTEGTIME=")).Substring(10), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch
                    {
                    }
                }
            }

            // YVals becomes the same array as YValsList[0], so subtract also changes what Write
            // writes. If the file holds no spectrum, this throws.
            YVals = YValsList[0];
            
        } 

        /// <summary>
        /// Unmatched flag bytes, like 0x00 and 0x20, map to SingleFileEvenlySpaced, so their X
        /// values are computed rather than read.
        /// </summary>
        filetype getFileType(byte fbtype)
        {
            filetype _ftype = filetype.SingleFileEvenlySpaced;

            switch (fbtype)
            {
                case 0x00:
                    _ftype = filetype.SingleFileEvenlySpaced;
                    break;
                case 0x80:
                    _ftype = filetype.SingleFileUnevenlySpaced;
                    break;
                case 0x20:
                    _ftype = filetype.SingleFileEvenlySpaced;
                    break;
                case 0x94:
                    _ftype = filetype.MultiFileUneventlySpacedCommonXArray;
                    break;
                default:
                    break;

            }

            return _ftype;
        }

        /// <summary>
        /// Types without a case are written as 0x00, which reads back as SingleFileEvenlySpaced.
        /// The unique-X type is written with the common X array, since the class holds one.
        /// </summary>
        byte getFileType(filetype ftype)
        {
            byte _bytetype = 0x00;

            switch (ftype)
            {
                case filetype.SingleFileEvenlySpaced:
                    _bytetype = 0x00;
                    break;
                case filetype.SingleFileUnevenlySpaced:
                    _bytetype = 0x80;
                    break;
                case filetype.MultiFileUneventlySpacedCommonXArray:
                case filetype.MultiFileUneventlySpaceUniqueXArray:
                    _bytetype = 0x94;
                    break;
                default:
                    break;

            }

            return _bytetype;
        }

        /// <summary>
        /// Every zero char is dropped, not just a trailing run, so text after an embedded null is
        /// joined to the text before it.
        /// </summary>
        string getComment(char[] s)
        {
            string outstring = string.Empty;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != 0)
                {
                    outstring = outstring + s[i];
                }
            }
            return outstring;
        }

        YLabels getYLabel(byte p)
        {

            // Unknown codes fall back to Arbitrary (130), not ArbitraryIntensity (0).
            YLabels outlabel = YLabels.Arbitrary;

            switch (p)
            {
                case 0:
                    outlabel = YLabels.ArbitraryIntensity;
                    break;
                case 1:
                    outlabel = YLabels.Interferogram;
                    break;
                case 2:
                    outlabel = YLabels.Absorbance;
                    break;
                case 3:
                    outlabel = YLabels.KubelkaMunk;
                    break;
                case 4:
                    outlabel = YLabels.Counts;
                    break;
                case 5:
                    outlabel = YLabels.Volts;
                    break;
                case 6:
                    outlabel = YLabels.Degrees;
                    break;
                case 7:
                    outlabel = YLabels.Milliamps;
                    break;
                case 8:
                    outlabel = YLabels.Millimeters;
                    break;
                case 9:
                    outlabel = YLabels.Millivolts;
                    break;
                case 10:
                    outlabel = YLabels.Log;
                    break;
                case 11:
                    outlabel = YLabels.Percent;
                    break;
                case 12:
                    outlabel = YLabels.Intensity;
                    break;
                case 13:
                    outlabel = YLabels.RelativeIntensity;
                    break;
                case 14:
                    outlabel = YLabels.Energy;
                    break;
                case 15:
                    outlabel = YLabels.NOTUSED;
                    break;
                case 16:
                    outlabel = YLabels.Decibel;
                    break;
                // Codes 17 and 18 have no YLabels member of their own and map to NOTUSED.
                case 17:
                    outlabel = YLabels.NOTUSED;
                    break;
                case 18:
                    outlabel = YLabels.NOTUSED;
                    break;
                case 19:
                    outlabel = YLabels.TemperatureF;
                    break;
                case 20:
                    outlabel = YLabels.TemperatureC;
                    break;
                case 21:
                    outlabel = YLabels.TemperatureK;
                    break;
                case 22:
                    outlabel = YLabels.IndexOfRefraction;
                    break;
                case 23:
                    outlabel = YLabels.ExtinctionCoefficient;
                    break;
                case 24:
                    outlabel = YLabels.Real;
                    break;
                case 25:
                    outlabel = YLabels.Imaginary;
                    break;
                case 26:
                    outlabel = YLabels.Complex;
                    break;
                case 128:
                    outlabel = YLabels.Transmission;
                    break;
                case 129:
                    outlabel = YLabels.Reflectance;
                    break;
                case 130:
                    outlabel = YLabels.Arbitrary;
                    break;
                case 131:
                    outlabel = YLabels.Emission;
                    break;
                default:
                    break;
            }


            return outlabel;
        }

        XLabels getXLabel(byte p)
        {
            // Unknown codes fall back to Arbitrary (0).
            XLabels outlabel = XLabels.Arbitrary;

            switch (p)
            {
                case 0:
                    outlabel = XLabels.Arbitrary;
                    break;
                case 1:
                    outlabel = XLabels.Wavenumber;
                    break;
                case 2:
                    outlabel = XLabels.Micrometers;
                    break;
                case 3:
                    outlabel = XLabels.Nanometers;
                    break;
                case 4:
                    outlabel = XLabels.Seconds;
                    break;
                case 5:
                    outlabel = XLabels.Minutes;
                    break;
                case 6:
                    outlabel = XLabels.Hertz;
                    break;
                case 7:
                    outlabel = XLabels.Kilohertz;
                    break;
                case 8:
                    outlabel = XLabels.Megahertz;
                    break;
                case 9:
                    outlabel = XLabels.Mass;
                    break;
                case 10:
                    outlabel = XLabels.PartsPerMillion;
                    break;
                case 11:
                    outlabel = XLabels.Days;
                    break;
                case 12:
                    outlabel = XLabels.Years;
                    break;
                case 13:
                    outlabel = XLabels.RamanShift;
                    break;
                case 14:
                    outlabel = XLabels.ElectronVolts;
                    break;
                case 15:
                    outlabel = XLabels.Label_in_fcatxt;
                    break;
                case 16:
                    outlabel = XLabels.DiodeNumber;
                    break;
                case 17:
                    outlabel = XLabels.Channel;
                    break;
                case 18:
                    outlabel = XLabels.Degrees;
                    break;
                case 19:
                    outlabel = XLabels.TemperatureF;
                    break;
                case 20:
                    outlabel = XLabels.TemperatureC;
                    break;
                case 21:
                    outlabel = XLabels.TemperatureK;
                    break;
                case 22:
                    outlabel = XLabels.DataPoints;
                    break;
                case 23:
                    outlabel = XLabels.Milliseconds;
                    break;
                case 24:
                    outlabel = XLabels.Microseconds;
                    break;
                case 25:
                    outlabel = XLabels.Nanoseconds;
                    break;
                case 26:
                    outlabel = XLabels.Gigahertz;
                    break;
                case 27:
                    outlabel = XLabels.Centimeters;
                    break;
                case 28:
                    outlabel = XLabels.Meters;
                    break;
                case 29:
                    outlabel = XLabels.Millimeters;
                    break;
                case 30:
                    outlabel = XLabels.Hours;
                    break;
                case 255:
                    outlabel = XLabels.DoubleInterferogram;
                    break;
                default:
                    break;
            }


            return outlabel;
        }

        DateTime getDate(uint datein)
        {
            DateTime dt = new DateTime();

            // Padding to 32 digits fixes the field positions: year in bits 31 to 20, month 19 to
            // 16, day 15 to 11, hour 10 to 6, minute 5 to 0.
            string bitsstring = Convert.ToString((long)datein, 2);

            //make sure string is 32 bits long
            while (bitsstring.Length < 32)
            {
                bitsstring = "0" + bitsstring;
            }

            int year = Convert.ToInt32(bitsstring.Substring(0, 12), 2);
            int month = Convert.ToInt32(bitsstring.Substring(12, 4), 2);
            int day = Convert.ToInt32(bitsstring.Substring(16, 5), 2);
            int hour = Convert.ToInt32(bitsstring.Substring(21, 5), 2);
            int min = Convert.ToInt32(bitsstring.Substring(26, 6), 2);

            // A zero year, month or day, an hour above 23 or a minute above 59, as in an fdate of
            // 0, is no date, and the default DateTime stands.
            try
            {
                dt = new DateTime(year, month, day, hour, min, 0);
            }
            catch (ArgumentOutOfRangeException)
            {
            }



            return dt;
        }

        uint getDate(DateTime datein)
        {
            string bitsstring =
                Convert.ToString(datein.Year, 2);

            //make sure string is right length
            while (bitsstring.Length < 12)
            {
                bitsstring = "0" + bitsstring;
            }
            //month 4 bits
            string month = Convert.ToString(datein.Month, 2);

            while (month.Length < 4)
            {
                month = "0" + month;
            }
            //day 5 bits
            string day = Convert.ToString(datein.Day, 2);

            while (day.Length < 5)
            {
                day = "0" + day;
            }
            //hour 5 bits
            string hour = Convert.ToString(datein.Hour, 2);

            while (hour.Length < 5)
            {
                hour = "0" + hour;
            }
            //min 6 bits
            string min = Convert.ToString(datein.Minute, 2);

            while (min.Length < 6)
            {
                min = "0" + min;
            }

            // Packs the layout getDate(uint) reads. 2000-01-01 00:00 gives 2000·2^20 + 2^16 + 2^11
            // = 2,097,219,584. Seconds are dropped. A year above 4095 yields more than 32 digits,
            // and Convert.ToUInt32 throws OverflowException.
            string datestring = bitsstring + month + day + hour + min; //fill to 32 bits

            return Convert.ToUInt32(datestring, 2);
        }



    }
}
