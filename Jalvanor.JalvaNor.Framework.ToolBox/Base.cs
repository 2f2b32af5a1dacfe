/*
 * Converts between numbers and text with units: SI prefixes taken from a shared exponent table,
 * plus hertz, metres, binary byte sizes and seconds, where the time helpers build on the SI
 * formatter and parser. Alongside sit small checks for numeric and hex text, a quote-aware comma
 * splitter and a DataTable-to-text writer. The file helpers first ask for a path through WinForms
 * dialogs and then read or write text. The XML helpers round-trip objects through XmlSerializer
 * via strings, XML nodes, writers and files. Failures are mostly reported through a bool result
 * with exceptions caught, and the file and XML methods also hand the cause out through a ref
 * Exception.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;

namespace Jalvanor.JalvaNor.Framework.ToolBox
{
    public static class Base
    {
        /// <summary>
        /// Each filter is in the "description|pattern" form that the Filter property of the file
        /// dialogs below expects; several can be joined with '|' to offer more than one type.
        /// </summary>
        public const string PngFileFilter = "PNG-files (*.png)|*.png";
        public const string BmpFileFilter = "BMP-files (*.bmp)|*.bmp";
        public const string TifFileFilter = "TIF-files (*.tif)|*.tif";
        public const string TiffFileFilter = "TIFF-files (*.tiff)|*.tiff";
        public const string CsvFileFilter = "CSV-files (*.csv)|*.csv";
        public const string XmlFileFilter = "XML-files (*.xml)|*.xml";

        #region Units
        /// <summary>
        /// Maps each SI prefix letter to its power of 1000, from y (-8) to Y (8), with a single
        /// blank standing for no prefix. Parsing looks a letter up to get the exponent, and
        /// formatting searches it by value to find the letter. It is built once by the static
        /// initializer, and nothing here modifies it afterward.
        /// </summary>
        private static Dictionary<string, double> m_UnitsDictionary = GetUnitsDictionary();
        /// <summary>
        /// Index i holds the prefix for 1000^i (BigUnits) or 1000^-i (SmallUnits), matching the
        /// exponents in the dictionary; index 0 is a blank.
        /// </summary>
        public static char[] BigUnits = { ' ', 'k', 'M', 'G', 'T', 'P', 'E', 'Z', 'Y' };
        public static char[] SmallUnits = { ' ', 'm', 'µ', 'n', 'p', 'f', 'a', 'z', 'y' };

        private static Dictionary<string, double> GetUnitsDictionary()
        {
            return new Dictionary<string, double> { { "y", -8 }, { "z", -7 }, { "a", -6}, { "f", -5}, 
                { "p", -4}, {"n", -3}, { "µ", -2}, { "m", -1}, { " ", 0}, { "k", 1}, { "M", 2}, { "G", 3}, { "T", 4}, 
                { "P", 5}, { "E", 6}, { "Z", 7},{ "Y", 8} };
        }

        /// <summary>
        /// Each member's value is the power of 1000 its prefix stands for, from k = 1 up to P = 5.
        /// There is no member for 0, so plain hertz has no name here.
        /// </summary>
        public enum HzUnits
        {
            k = 1,
            M,
            G,
            T,
            P
        }

        /// <summary>
        /// Member values are powers of 1024, from Byte = 0 through EB = 6, and TryParseLongToXByte
        /// picks the name by that exponent.
        /// </summary>
        public enum ByteUnits
        {
            Byte = 0,
            KB,
            MB,
            GB,
            TB,
            PB,
            EB
        }

        /// <summary>
        /// Reads text such as "2.4 GHz" into hertz. Blanks and "Hz" are removed and the rest is
        /// lowered. The first HzUnits name found, checked in the order k, M, G, T, P, sets the
        /// power of 1000, and all of its occurrences are removed before parsing. Trace: "2.4 GHz"
        /// -&gt; "2.4g" -&gt; g has value 3 -&gt; "2.4" -&gt; 2.4 * 1000^3 = 2.4e9. Because of the
        /// lowering, "m" is read as mega. A null or empty Value returns false with Result 0.
        /// </summary>
        public static bool TryParseHzToDouble(string Value, NumberFormatInfo NFI, out double Result)
        {
            bool Success = false;
            Result = 0;
            double Prefix = 0;
            string EnumName = string.Empty;
            string[] hzValues = Enum.GetNames(typeof(HzUnits));

            try
            {
                if (!string.IsNullOrEmpty(Value))
                {
                    if (hzValues != null && hzValues.Length > 0)
                    {
                        // delete whitespaces
                        string valueTemp = Value.Replace(" ", "").Replace("Hz", "").ToLower();
                        for (int i = 0; i < hzValues.Length; i++)
                        {
                            EnumName = hzValues[i].ToLower();
                            if (valueTemp.Contains(EnumName))
                            {
                                valueTemp=valueTemp.Replace(EnumName, "");
                                // Enum.Parse is given the original-case name, because the lowered
                                // one would not match the member; the member value is the
                                // exponent.
                                Prefix = (int)Enum.Parse(typeof(HzUnits), hzValues[i]);
                                break;
                            }
                        }

                        // NumberStyles.Float allows surrounding blanks, a sign, a decimal point
                        // and an exponent, but no group separators.
                        Success = double.TryParse(valueTemp, NumberStyles.Float, NFI, out Result);
                    }

                    if (Success)
                    {
                        // When no prefix was found, Prefix stays 0 and 1000^0 = 1 leaves the
                        // number as given.
                        Result *= Math.Pow(1000, Prefix);
                    }
                    else
                        Result = 0;
                }
            }
            catch (Exception)
            {
                // Any exception, for example from Enum.Parse, ends as a failure with Result 0
                // rather than propagating.
                Success = false;
                Result = 0;
            }

            return Success;
        }

        /// <summary>
        /// Writes a frequency in hertz with the largest HzUnits prefix that keeps the number at 1
        /// or above. The exponent is the floor of log base 1000: for 2450000 that is floor(2.13) =
        /// 2, which gives 2.45 and the name M, so the text is "2.45 MHz". With
        /// UseWhitespaceSeparator the digits are also grouped by three with blanks. Exceptions
        /// inside are swallowed and reported as false.
        /// </summary>
        public static bool TryParseDoubleToHz(double Value, NumberFormatInfo NFI, bool UseWhitespaceSeparator, out string Result)
        {
            bool Success = false;
            string strValue = "";
            Result = "";
            try
            {
                // below 1 kHz (and for 0) plain Hz: HzUnits has no smaller prefix
                double pow = Math.Max(0, Math.Floor(Math.Log(Value) / Math.Log(1000)));
                double num = Value / Math.Pow(1000, pow);
                // For pow 0 GetName finds no member and returns null, which concatenates as
                // nothing and leaves plain "Hz".
                string txt = Enum.GetName(typeof(HzUnits), (int)pow);
                // The number is written in the general format with NFI's symbols, so the count of
                // fraction digits follows the value.
                strValue = num.ToString(NFI);

                // blocks of three digits
                if (UseWhitespaceSeparator)
                {
                    StringBuilder builder = new StringBuilder();
                    int cnt = 0;
                    // get number of digits before separator
                    int sep = strValue.IndexOf(NFI.NumberDecimalSeparator);
                    // Without a decimal separator the whole string is the integer part, and the
                    // fraction loop below starts past the end and does nothing.
                    if (sep < 0)
                        sep = strValue.Length;

                    // Walks the integer digits from right to left and prepends each one, putting a
                    // blank before every fourth digit counted from the separator, so "1234567"
                    // becomes "1 234 567".
                    for (int i = sep - 1; i >= 0; i--)
                    {
                        if (cnt >= 3)
                        {
                            cnt = 0;
                            builder.Insert(0, " ");
                        }
                        builder.Insert(0, strValue[i]);
                        cnt++;
                    }

                    // The separator is put back only if the formatted number had one, so whole
                    // numbers get no trailing separator.
                    if (strValue.Contains(NFI.NumberDecimalSeparator))
                        builder.Append(NFI.NumberDecimalSeparator);
                    
                    // groups of three counted from the separator, a blank between them
                    cnt = 0;
                    for (int i = sep + 1; i < strValue.Length; i++)
                    {
                        if (cnt >= 3)
                        {
                            cnt = 0;
                            // A blank goes before the fourth, seventh and later fraction digits,
                            // so "0.1234" gives "0.123 4".
                            builder.Append(" ");
                        }
                        builder.Append(strValue[i]);
                        cnt++;
                    }

                    strValue = builder.ToString();
                }

                // The blank between the number and the unit is always written, independent of
                // UseWhitespaceSeparator.
                Result = strValue + " " + txt + "Hz";
                Success = true;
            }
            catch (Exception)
            {
            }

            return Success;
        }

        /// <summary>
        /// Reads metres or kilometres. Blanks are removed; if "km" occurs the factor is 1000 and
        /// every "km" is removed, otherwise every "m" is removed. So "1.5 km" -&gt; "1.5" -&gt;
        /// 1500, and "250m" -&gt; 250. Text without a unit parses as metres. There is no try block,
        /// so a null Value throws from Replace instead of returning false.
        /// </summary>
        public static bool TryParseMeterToDouble(string Value, NumberFormatInfo NFI, out double Result)
        {
            Result = 0;
            double factor = 1.0;
            string meter = Value.Replace(" ", "");
            if (meter.Contains("km"))
            {
                factor = 1000;
                meter = meter.Replace("km", "");
            }
            else
            {
                meter = meter.Replace("m", "");
            }
            
            Boolean Success = double.TryParse(meter, NumberStyles.Float, NFI, out Result);
            if (Success)
            {
                Result *= factor;
                return Success;
            }
            else
            {
                Result = 0;
                return Success;
            }
        }

        /// <summary>
        /// Formats metres and switches to km when floor(log10(Value)) is above 2, which is from
        /// 1000 m upward. Trace with DecimalPlaces 1: 2500 -&gt; floor(3.40) = 3 &gt; 2 -&gt; 2.5
        /// -&gt; "2.5 km", while 250 -&gt; floor(2.40) = 2 -&gt; "250.0 m". The Value &gt; 0 test
        /// keeps zero and negative values away from the logarithm, so they stay in metres. A
        /// DecimalPlaces below 1 gives no fraction digits.
        /// </summary>
        public static bool TryParseDoubleToMeter(double Value, NumberFormatInfo NFI,int DecimalPlaces, out string Result)
        {
            bool Success = false;
            string txt = " m";
            Result = "";
            try
            {
                if (Value > 0 && Math.Floor(Math.Log(Value) / Math.Log(10)) > 2)
                {
                    txt = " km";
                    Value /= 1000;
                }

                if (DecimalPlaces < 1)
                {
                    Result = Value.ToString("F0", NFI);
                }
                else
                {
                    Result = Value.ToString("F" + DecimalPlaces.ToString(),NFI);
                }

                Result = Result + txt;
                Success = true;
            }
            catch (Exception)
            {
            }

            return Success;
        }

        /// <summary>
        /// Writes a byte count with the largest binary unit that keeps the number at 1 or above,
        /// dividing by 1024 per step. Trace: 1536 -&gt; floor(log1024 1536) = floor(1.06) = 1 -&gt;
        /// 1536 / 1024 = 1.5 -&gt; "1.50 KB" when NFI has two decimal digits. long.MaxValue is
        /// below 1024^7, so pow stays within Byte..EB.
        /// </summary>
        public static bool TryParseLongToXByte(long Value, NumberFormatInfo NFI, out string Result)
        {
            bool Success = false;
            string strValue = "";
            double num = 0;
            double pow = 0;
            Result = "";
            try
            {
                // Zero and negative counts skip the logarithm, which is undefined there; pow and
                // num stay 0, so the text is zero in Byte.
                if (Value > 0)
                {
                    pow = Math.Floor(Math.Log(Value) / Math.Log(1024));
                    num = Value / Math.Pow(1024, pow);
                }
                string txt = Enum.GetName(typeof(ByteUnits), (int)pow);
                // The "N" format uses NFI's group separator and NumberDecimalDigits, so the fixed
                // count of decimals comes from NFI.
                strValue = num.ToString("N", NFI);
                Result = strValue + " " + txt;
                Success = true;
            }
            catch (Exception)
            {
            }

            return Success;
        }

        /// <summary>
        /// Reads a number that may end in a unit and an SI prefix letter, and returns the value in
        /// the base unit, scaled by 1000 to the letter's dictionary exponent. With Unit "Ω",
        /// "4.7kΩ" finds Ω at index 4, takes 'k' (exponent 1) at index 3, cuts from there and
        /// parses "4.7" to 4700. Text that lacks Unit is parsed as it is, with factor 1. A null
        /// Value throws inside the try and ends as false.
        /// </summary>
        public static bool TryParseUnitToDouble(string Value, string Unit, NumberFormatInfo NFI, out double Result)
        {
            Result = 0;
            bool Success = false;
            char tmp = ' ';
            string str = string.Empty;
            int idxResult = 0;
            double multiplicator = 0;

            try
            {
                // With no Unit, the last character is taken as the prefix when it is a letter, so
                // "10m" gives exponent -1 and 10 * 1000^-1 = 0.01. A letter missing from the
                // dictionary is still cut off, but TryGetValue leaves the exponent at 0. A
                // one-character Value fails the > 0 test and is parsed unchanged.
                if (string.IsNullOrEmpty(Unit))
                {
                    idxResult = Value.Length - 1;
                    if (idxResult > 0)
                    {
                        tmp = Value[idxResult];
                        if (Char.IsLetter(tmp))
                        {
                            m_UnitsDictionary.TryGetValue(tmp.ToString(), out multiplicator);
                        }
                    }

                    str = Char.IsLetter(tmp) ? Value.Remove(idxResult) : Value;
                }
                else if(Value.Contains(Unit))
                {
                    idxResult = Value.LastIndexOf(Unit);
                    // A unit at index 0 leaves no room for a prefix; Remove(0) then yields an
                    // empty string and parsing fails.
                    if (idxResult > 0)
                    {
                        tmp = Value[idxResult - 1];
                        if (Char.IsLetter(tmp))
                        {
                            m_UnitsDictionary.TryGetValue(tmp.ToString(), out multiplicator);
                            // Stepping back one index makes the Remove below drop the prefix
                            // letter together with the unit, along with anything after the unit.
                            idxResult--;
                        }
                    }

                    str = Value.Remove(idxResult);
                }
                else
                {
                    str = Value;
                }

                // Group separators are removed first because NumberStyles.Float does not accept
                // them. With an invariant NFI and Unit "m", "1,200 m" becomes "1,200 " and then
                // "1200 ", which parses because trailing blanks are allowed.
                str = str.Replace(NFI.NumberGroupSeparator, "");
                Success = double.TryParse(str, NumberStyles.Float, NFI, out Result);

                if (Success)
                {
                    Result *= Math.Pow(1000, multiplicator);
                }
                else
                    Result = 0;
            }
            catch (Exception)
            {
            }

            return Success;
        }

        /// <summary>
        /// Convert a number to a string with a max value unit
        /// </summary>
        /// <param name="Value">Value to convert</param>
        /// <param name="PreUnit">Prefix</param>
        /// <param name="Unit">Unit</param>
        /// <param name="NFI">Number format info</param>
        /// <param name="Result">Result string</param>
        /// <returns>TRUE/FALSE</returns>
        public static bool TryParseDoubleToUnit(double Value, string PreUnit, string Unit, NumberFormatInfo NFI, bool UseNumberDecimalDigits ,bool UseLowerNumberGroupSeparator, out string Result)
        {
            // The exponent is the floor of log base 1000 of the amount, and the number is divided
            // by 1000 to that power. Trace with invariant NFI, UseLowerNumberGroupSeparator,
            // PreUnit "" and Unit "V": 1234.5 -> floor(1.03) = 1 -> 1.2345 -> fraction grouped by
            // NumberGroupSizes {3} into "1.234,5" -> "1.234,5 kV". The text order is number,
            // blank, PreUnit, prefix letter, Unit.
            Result = string.Empty;
            bool Success = false;
            double num = 0;
            StringBuilder strResult = new StringBuilder();
            string strNumber = string.Empty;
            double pow = 0;
            string prefix = string.Empty;

            try
            {
                // 0 has no logarithm, a negative value takes the prefix of its amount
                pow = Value == 0 ? 0 : Math.Floor(Math.Log(Math.Abs(Value)) / Math.Log(1000));
                num = Value / Math.Pow(1000, pow);

                // "N" gives NFI.NumberDecimalDigits fixed decimals and groups the integer part;
                // otherwise the general format keeps the value's own digits with no integer
                // grouping.
                if (UseNumberDecimalDigits)
                {
                    strNumber = num.ToString("N", NFI);
                }
                else
                {
                    strNumber = num.ToString(NFI);
                }

                // check if numbergroupsizes need to be inserted
                if (UseLowerNumberGroupSeparator && strNumber.Contains(NFI.NumberDecimalSeparator))
                {
                    int currentNumberGroupSize = 0;
                    int arrIndex = 0;
                    int grpSize = 0;
                    // Only the fraction is regrouped; the integer part up to the separator is
                    // copied as ToString produced it.
                    int idxDecSep = strNumber.IndexOf(NFI.NumberDecimalSeparator);
                    if (idxDecSep > 0)
                    {
                        strResult.Append(strNumber.Substring(0, idxDecSep));
                    }
                    strResult.Append(NFI.NumberDecimalSeparator);

                    // get first NumberGroupSize value
                    if (arrIndex < NFI.NumberGroupSizes.Length)
                    {
                        grpSize = NFI.NumberGroupSizes[arrIndex];
                        arrIndex++;
                    }

                    for (int i = idxDecSep + 1; i < strNumber.Length; i++)
                    {
                        strResult.Append(strNumber[i]);
                        currentNumberGroupSize++;
                        // A grpSize of 0, from an empty NumberGroupSizes or a 0 entry, never
                        // inserts a separator. When the array is used up, the last size stays in
                        // grpSize and repeats.
                        if (grpSize > 0 && currentNumberGroupSize >= grpSize)
                        {
                            // reset counter, add NumberGroupsSeparator and get next NumberGroupSize
                            currentNumberGroupSize = 0;
                            strResult.Append(NFI.NumberGroupSeparator);

                            if (arrIndex < NFI.NumberGroupSizes.Length)
                            {
                                grpSize = NFI.NumberGroupSizes[arrIndex];
                                arrIndex++;
                            }
                        }
                    }
                }
                else
                {
                    strResult.Append(strNumber);
                }
                
                strResult.Append(" ");
                strResult.Append(PreUnit);

                // check for lower factor
                foreach (KeyValuePair<string, double> item in m_UnitsDictionary)
                {
                    // The dictionary is keyed by letter, so it is searched by value. Exponent 0
                    // finds the blank key, which is appended like any letter. Beyond ±8 nothing
                    // matches and no letter is written, though the number is still scaled.
                    if (pow.Equals(item.Value))
                    {
                        strResult.Append(item.Key);
                        break;
                    }
                }

                strResult.Append(Unit);
                Result = strResult.ToString();
                Success = true;
            }
            catch (Exception)
            {
            }

            return Success;
        }

        /// <summary>
        /// Returns the dictionary pair for the floor of log base 1000 of MaxValue: 2500 -&gt;
        /// floor(1.13) = 1 -&gt; ("k", 1), and 12 -&gt; (" ", 0). Zero gives negative infinity, a
        /// negative value gives NaN, and exponents beyond ±8 have no entry. In all these cases the
        /// ("", 0) default is returned, which callers can tell apart from the blank key.
        /// </summary>
        public static KeyValuePair<string, double> GetUnitFactorAndPrefix(double MaxValue)
        {
            KeyValuePair<string, double> result = new KeyValuePair<string, double>("", 0);

            double pow = Math.Floor(Math.Log(MaxValue) / Math.Log(1000));

            foreach (KeyValuePair<string, double> item in m_UnitsDictionary)
            {
                if (item.Value.Equals(pow))
                {
                    result = item;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Formats Value scaled by the fixed exponent in UnitItem.Value instead of one derived from
        /// Value itself, with the same fraction grouping as TryParseDoubleToUnit. UnitItem.Key is
        /// not written; the caller adds prefix and unit. Passing the pair that
        /// GetUnitFactorAndPrefix picked for a maximum lets smaller values share its prefix: with
        /// ("k", 1), 250 becomes "0.25".
        /// </summary>
        public static bool TryParseUnitValueToString(double Value, KeyValuePair<string, double> UnitItem, NumberFormatInfo NFI, bool UseNumberDecimalDigits, bool UseLowerNumberGroupSeparator, out string Result)
        {
            Result = string.Empty;
            bool Success = false;
            double num = 0;
            StringBuilder strResult = new StringBuilder();
            string strNumber = string.Empty;
            double pow = 0;

            try
            {
                pow = UnitItem.Value;
                num = Value / Math.Pow(1000, pow);

                if (UseNumberDecimalDigits)
                {
                    strNumber = num.ToString("N", NFI);
                }
                else
                {
                    strNumber = num.ToString(NFI);
                }

                // check if numbergroupsizes need to be inserted
                if (UseLowerNumberGroupSeparator && strNumber.Contains(NFI.NumberDecimalSeparator))
                {
                    int currentNumberGroupSize = 0;
                    int arrIndex = 0;
                    int grpSize = 0;
                    int idxDecSep = strNumber.IndexOf(NFI.NumberDecimalSeparator);
                    if (idxDecSep > 0)
                    {
                        strResult.Append(strNumber.Substring(0, idxDecSep));
                    }
                    strResult.Append(NFI.NumberDecimalSeparator);

                    // get first NumberGroupSize value
                    if (arrIndex < NFI.NumberGroupSizes.Length)
                    {
                        grpSize = NFI.NumberGroupSizes[arrIndex];
                        arrIndex++;
                    }

                    for (int i = idxDecSep + 1; i < strNumber.Length; i++)
                    {
                        strResult.Append(strNumber[i]);
                        currentNumberGroupSize++;
                        if (grpSize > 0 && currentNumberGroupSize >= grpSize)
                        {
                            // reset counter, add NumberGroupsSeparator and get next NumberGroupSize
                            currentNumberGroupSize = 0;
                            strResult.Append(NFI.NumberGroupSeparator);

                            if (arrIndex < NFI.NumberGroupSizes.Length)
                            {
                                grpSize = NFI.NumberGroupSizes[arrIndex];
                                arrIndex++;
                            }
                        }
                    }
                }
                else
                    strResult.Append(strNumber);

                Result = strResult.ToString();
                Success = true;
            }
            catch (Exception)
            {
            }

            return Success;
        }

        /// <summary>
        /// From 60 seconds up a clock format is chosen. The pair's Value of 60 cannot clash with
        /// any dictionary exponent, since those run from -8 to 8, so TryParseSecondsToTimeString
        /// uses it as a marker. Below 60 the SI prefix pair is used, for example 0.5 -&gt;
        /// floor(-0.10) = -1 -&gt; ("m", -1).
        /// </summary>
        public static KeyValuePair<string, double> GetTimeFactorAndPrefix(double MaxValue)
        {
            if (MaxValue >= 60)
                return new KeyValuePair<string, double>("hh:mm:ss", 60);
            else
                return GetUnitFactorAndPrefix(MaxValue);
        }

        /// <summary>
        /// Formats seconds either as a TimeSpan string, when the pair is the clock marker, or
        /// scaled to the pair's prefix with no unit text.
        /// </summary>
        public static bool TryParseSecondsToTimeString(double Value, KeyValuePair<string, double> TimeUnit, NumberFormatInfo NFI, bool UseNumberDecimalDigits, bool UseLowerNumberGroupSeparator, out string Result)
        {
            Result = string.Empty;
            bool Success = false;

            if (TimeUnit.Value == 60)
            {
                try
                {
                    // TimeSpan.ToString gives the constant format [-][d.]hh:mm:ss[.fffffff], so 90
                    // becomes "00:01:30". FromSeconds throws for NaN or out-of-range values, which
                    // ends as false.
                    TimeSpan timespan = TimeSpan.FromSeconds(Value);
                    Result = timespan.ToString();
                    Success = true;
                }
                catch (Exception)
                {
                }
            }
            else
                Success = TryParseUnitValueToString(Value, TimeUnit, NFI, UseNumberDecimalDigits, UseLowerNumberGroupSeparator, out Result);

            return Success;
        }

        /// <summary>
        /// Chooses the unit from Value itself and appends the unit text. Trace: 12.5 -&gt; (" ", 0)
        /// -&gt; "12.5 s"; 90 -&gt; clock marker -&gt; "00:01:30 " with only the blank after it;
        /// 0.5 -&gt; ("m", -1) -&gt; "500 ms".
        /// </summary>
        public static bool TryParseSecondsToTimeString(double Value, NumberFormatInfo NFI, bool UseNumberDecimalDigits, bool UseLowerNumberGroupSeparator, out string Result)
        {
            Result = string.Empty;
            bool Success = false;
            try
            {
                KeyValuePair<string, double> kvPair = GetTimeFactorAndPrefix(Value);
                // An empty key means no prefix matched, as for zero, negative or out-of-range
                // values; the method then returns false and Result stays empty.
                if (!kvPair.Key.Equals(""))
                {
                    Success = TryParseSecondsToTimeString(Value, kvPair, NFI, UseNumberDecimalDigits, UseLowerNumberGroupSeparator, out Result);
                    Result = Result + " ";

                    if (!kvPair.Key.Contains(":"))
                    {
                        // The blank key stands for no prefix and is not written, so plain seconds
                        // read "s" and not " s".
                        if (kvPair.Key.Equals(" "))
                        {
                            Result = Result + "s";
                        }
                        else
                            Result = Result + kvPair.Key + "s";
                    }
                }
            }
            catch (Exception)
            {
            }

            return Success;
        }

        /// <summary>
        /// Reverses the formatting above. Text with a colon goes through TimeSpan.Parse, so
        /// "00:01:30" gives 90. Other text is lowered and stripped of every "s", which leaves the
        /// number and a possible prefix letter for TryParseUnitToDouble with no unit: "500 ms"
        /// -&gt; "500 m" -&gt; 500 * 1000^-1 = 0.5. Parse errors and a null Value end as false.
        /// </summary>
        public static bool TryParseTimeStringToSeconds(string Value, NumberFormatInfo NFI, out double Result)
        {
            Result = 0;
            bool Success = false;
            try
            {
                if (Value.Contains(":"))
                {
                    TimeSpan time = TimeSpan.Parse(Value);
                    Result = time.TotalSeconds;
                    Success = true;
                }
                else
                {
                    Value = Value.ToLower().Replace("s", "");
                    Success = TryParseUnitToDouble(Value, "", NFI, out Result);
                }
            }
            catch (Exception)
            {
            }

            return Success;
        }
        #endregion

        #region Helper
        /// <summary>
        /// True when the object's ToString parses as a double under NumberStyles.Any with invariant
        /// symbols, which accepts group separators, parentheses for negatives and exponents, so
        /// "1,234.5" and "(12)" pass. A null Expression throws, since ToString is called on it.
        /// </summary>
        public static bool IsNumeric(object Expression)
        {
            double retNum;
            bool isNum = Double.TryParse(Expression.ToString(), System.Globalization.NumberStyles.Any,
                System.Globalization.NumberFormatInfo.InvariantInfo, out retNum);
            return isNum;
        }

        /// <summary>
        /// True when ToString parses as hexadecimal digits into an int, with no "0x" prefix or
        /// sign. Up to eight digits fit, and values from 80000000 wrap to negative numbers but
        /// still count; nine significant digits overflow and give false.
        /// </summary>
        public static bool IsHex(object Expression)
        {
            int num = 0;
            return int.TryParse(Expression.ToString(), NumberStyles.HexNumber,
                System.Globalization.NumberFormatInfo.InvariantInfo, out num);
        }

        /// <summary>
        /// Splits one comma-separated line and treats commas inside double quotes as data. The
        /// quote characters only toggle the quoted state and stay in the fields. Trace: a,"b,c",,d
        /// -&gt; [a, "b,c", empty, d]. A trailing comma adds an empty last field, an empty string
        /// yields an empty list, and a null string throws.
        /// </summary>
        public static List<string> Split(string s)
        {
            bool inQuotes = false;
            List<string> split = new List<string>();
            int iSplitStart = 0;
            int iCopyLength = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '"')
                    inQuotes = !inQuotes;             // toggle inQuotes status
                else if (!inQuotes && s[i] == ',')  // if found comma and not inside string
                {
                    // Adjacent commas give a zero length and an empty field, so the positions of
                    // later fields are kept.
                    iCopyLength = i - iSplitStart;
                    if (iCopyLength > 0)
                        split.Add(s.Substring(iSplitStart, iCopyLength));
                    else
                        split.Add("");
                    iSplitStart = i + 1;       
                }
            }
            // The text after the last comma is the final field. With no comma at all iSplitStart
            // is 0, so a non-empty line yields one field and an empty line none.
            iCopyLength = s.Length - iSplitStart;
            if (iCopyLength > 0)
                split.Add(s.Substring(iSplitStart, iCopyLength));
            else if (iSplitStart > 0)
                split.Add("");                 // empty last field after a trailing comma

            return split;
        }

        public static string TimeStamp()
        {
            // Uses local time, with hyphens and an underscore in place of colons and blanks, so
            // the text can go into file names.
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
        }

        /// <summary>
        /// Writes the table name, then, if there are rows, a header line of column names and one
        /// line per row, with all fields joined by Separator. Guid and byte[] columns are left out
        /// of both the header and the rows, so the columns stay aligned. A table without rows
        /// yields only its name line.
        /// </summary>
        public static string DataTableToString(DataTable dt,string Separator)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(dt.TableName);

            string str = string.Empty;
            if (dt.Rows.Count > 0)
            {
                // first row: set column names
                foreach (DataColumn dataColumn in dt.Columns)
                {
                    if (dataColumn.DataType != typeof(Guid) && dataColumn.DataType != typeof(byte[]))
                    {
                        sb.Append(str);
                        sb.Append(dataColumn.ColumnName);
                        // str is empty before the first written field and Separator afterward, so
                        // separators fall only between fields.
                        str = Separator;
                    }
                }
                
                //append new line
                sb.Append("\r\n");


                //append rows
                foreach (DataRow dataRow in dt.Rows)
                {
                    str = string.Empty;
                    //add rows
                    foreach (DataColumn dataColumn in dt.Columns)
                    {
                        if (dataColumn.DataType != typeof(Guid) && dataColumn.DataType != typeof(byte[]))
                        {
                            // A DBNull value writes nothing but still advances str, so the field
                            // stays empty and later fields keep their position. Values go in
                            // through ToString with no quoting.
                            if (!Convert.IsDBNull(dataRow[dataColumn.ColumnName]))
                            {
                                sb.Append(str);
                                sb.Append(dataRow[dataColumn.ColumnName].ToString());
                            }
                            else
                            {
                                sb.Append(str);
                            }
                            str = Separator;
                        }
                    }

                    //append new line
                    sb.Append("\r\n");
                }
            }
            return sb.ToString();
        }
        #endregion

        #region File Save/Open dialog
        /// <summary>
        /// Asks for a target file and writes the string there. Cancelling the dialog sets Error and
        /// writes nothing. FileMode.Create replaces an existing file's content, and StreamWriter
        /// writes UTF-8. Error is assigned only on failure, so the caller passes it in as null to
        /// tell success apart.
        /// </summary>
        public static void StringToFile(string StringToSave, string Titel, string DefaultName, string Filter, ref Exception Error)
        {
            string FileName = Base.GetFileToSave(Titel, DefaultName, Filter);
            if (string.IsNullOrEmpty(FileName))
            {
                Error = new Exception("No file selected.");
                return;
            }

            try
            {
                using (FileStream aFileStream = new FileStream(FileName, FileMode.Create))
                {
                    using (TextWriter tw = new StreamWriter(aFileStream))
                    {
                        tw.Write(StringToSave);
                        tw.Flush();
                    }
                }
            }
            catch (Exception ex)
            {
                Error = ex;
            }
        }

        /// <summary>
        /// Asks for a file and returns its whole text, or an empty string when the dialog is
        /// cancelled or reading fails, with the reason in Error. StreamReader picks the encoding
        /// from a byte order mark and uses UTF-8 otherwise. Error is not cleared on success.
        /// </summary>
        public static string FileToString(string Titel, string Filter, ref Exception Error)
        {
            string retVal = string.Empty;

            string FileName = Base.GetFileToOpen(Titel, Filter);
            if (string.IsNullOrEmpty(FileName))
            {
                Error = new Exception("No file selected.");
                return retVal;
            }

            try
            {
                using (TextReader tr = new StreamReader(FileName))
                {
                    retVal = tr.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            return retVal;
        }

        /// <summary>
        /// Tests write access by creating Access.txt in the folder with DeleteOnClose, so disposing
        /// the stream removes the file again. Any exception, such as a missing folder, denied
        /// access or a null path, gives false.
        /// </summary>
        public static Boolean CheckFolder(String FolderPath)
        {
            Boolean rVal = false;
            try
            {
                using (File.Create(Path.Combine(FolderPath, "Access.txt"), 1, FileOptions.DeleteOnClose) )
                { }
                rVal = true;
            }
            catch
            {
            }

            return rVal;
        }

        public static string GetFolder(string Description, bool ShowNewFolderButton)
        {
            return GetFolder(Description, ShowNewFolderButton, null);
        }

        /// <summary>
        /// Shows a folder dialog and returns the chosen path, or an empty string on cancel. Like
        /// the other dialogs here, ShowDialog blocks until the dialog is closed, and WinForms
        /// requires the calling thread to be in the single-threaded apartment.
        /// </summary>
        public static string GetFolder(string Description, bool ShowNewFolderButton, string InitialPath)
        {
            string str = string.Empty;

            FolderBrowserDialog dlg = new FolderBrowserDialog();
            dlg.Description = Description;
            dlg.ShowNewFolderButton = ShowNewFolderButton;
            if (!string.IsNullOrEmpty(InitialPath))
                dlg.SelectedPath = InitialPath;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(dlg.SelectedPath))
                    str = dlg.SelectedPath;
            }
            return str;

        }

        public static string GetFileToOpen(string Title)
        {
            return GetFileToOpen(Title, null);
        }

        /// <summary>
        /// Single-file open dialog. With no Filter the dialog keeps its default and shows all
        /// files. Returns the path, or an empty string.
        /// </summary>
        public static string GetFileToOpen(string Title, string Filter)
        {
            string str = string.Empty;

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = false;

            dlg.Title = Title;
            if (!string.IsNullOrEmpty(Filter))
            {
                dlg.Filter = Filter;
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(dlg.FileName))
                    str = dlg.FileName;
            }
            return str;
        }

        public static List<string> GetFilesToOpen(string Title)
        {
            return GetFilesToOpen(Title, null);
        }

        /// <summary>
        /// Multi-select variant; returns every chosen path in the dialog's order, or an empty list
        /// on cancel.
        /// </summary>
        public static List<string> GetFilesToOpen(string Title, string Filter)
        {
            List<string> retVal = new List<string>();

            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Multiselect = true;

            dlg.Title = Title;
            if (!string.IsNullOrEmpty(Filter))
            {
                dlg.Filter = Filter;
            }

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (dlg.FileNames.Length > 0)
                {
                    foreach (var item in dlg.FileNames)
                    {
                        retVal.Add(item);
                    }
                }
            }

            return retVal;
        }

        public static string GetFileToSave(string Title,string DefaultName)
        {
            return GetFileToSave(Title, DefaultName, null);
        }

        /// <summary>
        /// Save dialog preset with DefaultName. The dialog's default overwrite prompt asks before
        /// an existing file is chosen. Returns the path or an empty string, and creates nothing
        /// itself.
        /// </summary>
        public static string GetFileToSave(string Title, string DefaultName, string Filter)
        {
            string str = "";

            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Title = Title;
            dlg.FileName = DefaultName;
            if (!string.IsNullOrEmpty(Filter))
                dlg.Filter = Filter;

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                if (!string.IsNullOrEmpty(dlg.FileName))
                    str = dlg.FileName;
            }
            return str;
        }
        #endregion

        #region XML (De)Serialization
        /// <summary>
        /// ObjectToSerialize must not be null, because GetType is called on it to pick the
        /// serializer type before the other overload's null check runs.
        /// </summary>
        public static bool TryWriteObjectToXmlTxtWriter(XmlTextWriter XmlTxtWriter, object ObjectToSerialize, ref Exception Error)
        {
            return TryWriteObjectToXmlTxtWriter(XmlTxtWriter, ObjectToSerialize, ObjectToSerialize.GetType(), ref Error);
        }

        /// <summary>
        /// Serializes into a writer that the caller owns and that is not closed here, so the caller
        /// finishes the document. ObjectType, not the object's runtime type, picks the
        /// XmlSerializer. Error is reset to null first, so on return it holds only this call's
        /// failure.
        /// </summary>
        public static bool TryWriteObjectToXmlTxtWriter(XmlTextWriter XmlTxtWriter, object ObjectToSerialize, Type ObjectType, ref Exception Error)
        {
            bool Success = false;

            Error = null;

            if (ObjectToSerialize == null)
            {
                Error = new Exception("No data to serialize");
            }
            else
            {

                try
                {
                    XmlSerializer serializer = new XmlSerializer(ObjectType);
                    var ns = new XmlSerializerNamespaces();
                    // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                    // adding its default xsi and xsd declarations to the root element.
                    ns.Add("", "");
                    serializer.Serialize(XmlTxtWriter, ObjectToSerialize, ns);
                    Success = true;
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
            return Success;
        }

        /// <summary>
        /// Deserializes the content of ObjectNode. Only InnerXml is written to the stream, so the
        /// node acts as a wrapper and its child element must be the root that T's serializer
        /// expects. On failure NewObject is default(T) and Error holds the cause.
        /// </summary>
        public static bool TryParseXmlNodeToObject<T>(XmlNode ObjectNode, out T NewObject, ref Exception Error)
        {
            bool Success = false;

            Error = null;
            NewObject = default(T);

            if (ObjectNode == null)
            {
                Error = new Exception("No data to deserialize");
            }
            else
            {

                try
                {
                    // convert object node to stream
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (StreamWriter writer = new StreamWriter(memStream))
                        {
                            writer.Write(ObjectNode.InnerXml);
                            writer.Flush();
                            // Rewinding is needed because the serializer reads from the current
                            // position, which is the end after Flush.
                            memStream.Position = 0;

                            XmlSerializer serializer = new XmlSerializer(typeof(T));
                            NewObject = (T)serializer.Deserialize(memStream);

                            Success = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
            return Success;
        }

        /// <summary>
        /// Serializes to a MemoryStream and reads the result back as text. XmlSerializer writes the
        /// declaration as its first line, so reading and dropping one line omits it.
        /// </summary>
        public static bool TryParseObjectToXmlString(object ObjectToSerialize, out string XmlString, bool OmitXmlDeclaration, ref Exception Error)
        {
            bool Success = false;

            XmlString = string.Empty;
            Error = null;

            if (ObjectToSerialize == null)
            {
                Error = new Exception("No data to serialize");
            }
            else
            {

                try
                {
                    XmlSerializer serializer = new XmlSerializer(ObjectToSerialize.GetType());

                    using (var stream = new MemoryStream())
                    {
                        var ns = new XmlSerializerNamespaces();
                        ns.Add("", "");

                        serializer.Serialize(stream, ObjectToSerialize, ns);
                        // Rewinding lets the reader start at the beginning of what was just
                        // written.
                        stream.Position = 0;

                        using (StreamReader reader = new StreamReader(stream))
                        {
                            if (OmitXmlDeclaration)
                            {
                                reader.ReadLine();
                            }
                            XmlString = reader.ReadToEnd();
                            Success = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
            return Success;
        }

        /// <summary>
        /// Builds indented XML with the given declaration setting and indent characters. It then
        /// frames the text with line breaks and shifts every line right by IndentLevel steps, so it
        /// can be pasted into surrounding indented text. Trace with IndentChar ' ', Indentation 2
        /// and IndentLevel 2: child elements are indented by two blanks per level, and every line
        /// gets four more.
        /// </summary>
        public static bool TryParseObjectToXmlString(object ObjectToSerialize, out string XmlString, bool OmitXmlDeclaration, Encoding encoding,
            int IndentLevel, int Indentation, char IndentChar, ref Exception Error)
        {
            bool Success = false;

            XmlString = string.Empty;
            Error = null;

            if (ObjectToSerialize == null)
            {
                Error = new Exception("No data to serialize");
            }
            else
            {

                try
                {
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = encoding;
                    settings.OmitXmlDeclaration = OmitXmlDeclaration;
                    // IndentChars is the step per nesting level: Indentation copies of IndentChar.
                    settings.IndentChars = new string(IndentChar,Indentation);
                    settings.Indent = true;

                    using (StringWriter writeStringStream = new StringWriter())
                    {
                        using (XmlWriter xmlWriter = XmlWriter.Create(writeStringStream, settings))
                        {
                            XmlSerializer serializer = new XmlSerializer(ObjectToSerialize.GetType());
                            var ns = new XmlSerializerNamespaces();
                            ns.Add("", "");

                            serializer.Serialize(xmlWriter, ObjectToSerialize, ns);
                            XmlString = writeStringStream.ToString();
                            // The writer's default line break is also "\r\n". With the added
                            // leading and trailing breaks, every line, including the first,
                            // follows a break, so the Replace below indents all of them; the last
                            // break then carries only the indentation.
                            XmlString = XmlString.Insert(0, "\r\n");
                            XmlString = XmlString.Insert(XmlString.Length, "\r\n");

                            // An IndentLevel of 0 or less leaves the lines unshifted but keeps the
                            // framing breaks.
                            if (IndentLevel > 0)
                            {
                                string replString = new string(IndentChar, Indentation * IndentLevel);
                                XmlString = XmlString.Replace("\r\n", "\r\n" + replString);
                            }
                            
                            Success = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
            return Success;
        }

        /// <summary>
        /// Deserializes a string into an instance of ObjectType by writing it into a MemoryStream
        /// and rewinding. Null or empty text sets Error without trying. Malformed XML or a type
        /// mismatch is caught into Error, and NewObject then stays null.
        /// </summary>
        public static bool TryParseXmlStringToObject(string XmlString, out object NewObject, Type ObjectType, ref Exception Error)
        {
            bool Success = false;

            Error = null;
            NewObject = null;

            if (string.IsNullOrEmpty(XmlString))
            {
                Error = new Exception("No data to deserialize");
            }
            else
            {

                try
                {
                    // convert xml string to object
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (StreamWriter writer = new StreamWriter(memStream))
                        {
                            writer.Write(XmlString);
                            writer.Flush();
                            memStream.Position = 0;

                            XmlSerializer serializer = new XmlSerializer(ObjectType);
                            NewObject = serializer.Deserialize(memStream);

                            Success = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
            return Success;
        }

        /// <summary>
        /// Generic form of the string overload; on failure NewObject is default(T).
        /// </summary>
        public static bool TryParseXmlStringToObject<T>(string XmlString, out T NewObject, ref Exception Error)
        {
            bool Success = false;

            Error = null;
            NewObject = default(T);

            if (string.IsNullOrEmpty(XmlString))
            {
                Error = new Exception("No data to deserialize");
            }
            else
            {
                try
                {
                    // convert xml string to object
                    using (MemoryStream memStream = new MemoryStream())
                    {
                        using (StreamWriter writer = new StreamWriter(memStream))
                        {
                            writer.Write(XmlString);
                            writer.Flush();
                            memStream.Position = 0;

                            XmlSerializer serializer = new XmlSerializer(typeof(T));
                            NewObject = (T)serializer.Deserialize(memStream);
                            Success = true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Error = ex;
                }
            }
            return Success;
        }

        /// <summary>
        /// Checks the data first and then the file name, each failure setting its own message.
        /// FileMode.Create replaces an existing file, and the same empty-namespace mapping as above
        /// keeps xsi and xsd declarations out.
        /// </summary>
        public static bool SerializeObjectToFile(string FileName, object DataToSave, ref Exception Error)
        {
            bool Success = false;

            Error = null;

            if (DataToSave == null)
            {
                Error = new Exception("No data to serialize.");
                return Success;
            }

            if (string.IsNullOrEmpty(FileName))
            {
                Error = new Exception("No file name selected.");
                return Success;
            }

            try
            {
                using (FileStream aFileStream = new FileStream(FileName, FileMode.Create))
                {
                    var ns = new XmlSerializerNamespaces();
                    ns.Add("", "");

                    XmlSerializer serializer = new XmlSerializer(DataToSave.GetType());
                    serializer.Serialize(aFileStream, DataToSave, ns);
                    Success = true;
                }
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            return Success;
        }

        /// <summary>
        /// FileMode.Open requires the file to exist, so a missing file ends as a
        /// FileNotFoundException in Error. On failure NewObject is default(T).
        /// </summary>
        public static bool DeserializeObjectFromFile<T>(string FileName, out T NewObject, ref Exception Error)
        {
            bool Success = false;
            NewObject = default(T);

            Error = null;

            if (string.IsNullOrEmpty(FileName))
            {
                Error = new Exception("No file name selected.");
                return Success;
            }

            try
            {
                using (FileStream aFileStream = new FileStream(FileName, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(T));
                    NewObject = (T)serializer.Deserialize(aFileStream);
                    Success = true;
                }
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            return Success;
        }

        /// <summary>
        /// Same as the generic form but with the type given at run time. On failure NewObject is a
        /// new plain object rather than null, so callers check the return value.
        /// </summary>
        public static bool DeserializeObjectFromFile(string FileName, out object NewObject, Type DataType, ref Exception Error)
        {
            bool Success = false;
            NewObject = new object();

            Error = null;

            if (string.IsNullOrEmpty(FileName))
            {
                Error = new Exception("No file name selected.");
                return Success;
            }

            try
            {
                using (FileStream aFileStream = new FileStream(FileName, FileMode.Open))
                {
                    XmlSerializer serializer = new XmlSerializer(DataType);
                    NewObject = serializer.Deserialize(aFileStream);
                    Success = true;
                }
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            return Success;

        }

        #endregion

        #region Events
        /// <summary>
        /// Removes every entry of the invocation list from the caller's variable, which is passed
        /// by ref, leaving it null. GetInvocationList returns a separate array, so the removals do
        /// not disturb the loop: for [A, B, A], Delegate.Remove drops the last A, then B, then the
        /// remaining A.
        /// </summary>
        public static void ClearDelegate(ref EventHandler DelegateToClear)
        {
            if (DelegateToClear == null)
                return;
            foreach (Delegate d in DelegateToClear.GetInvocationList())
            {
                DelegateToClear = (EventHandler)Delegate.Remove(DelegateToClear, d);
            }
        }
        #endregion
    }
}
