/*
 * Holds one or more eQSL records and turns them into either a readable multi-line summary of the
 * first record or an ADIF log file. Both GetQSLDetail and Save walk the same fields in the same
 * order, and both split a space-separated Country value into grid square, US state or Canadian
 * province, county and country using the shared regex fields. The list is filled once by a
 * constructor and only read afterwards. The two copies of the country parsing must be changed
 * together, or the on-screen detail and the saved file will disagree.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Runtime;

namespace eQSLMaster
{
    internal class ADIFModel
    {
        /// <summary>
        /// Fixed ADIF header written once before the records; each tag's number is the character
        /// count of its value, so "eQSL.cc DownloadInBox" is 21 and "3.1.0" is 5.
        /// </summary>
        private const string header = "<PROGRAMID:21>eQSL.cc DownloadInBox\r\n<ADIF_Ver:5>3.1.0\r\n<EOH>\r\n";

        /// <summary>
        /// Records to show or export, in the order they were given; only the constructors assign
        /// it, so it is never null after construction.
        /// </summary>
        private ArrayList mQSLArray = null;

        /// <summary>
        /// These patterns are unanchored, so callers also check the token length (4 or 6) to make
        /// the whole token match, not just part of a longer word.
        /// </summary>
        private Regex mRegexGrid4 = new Regex(@"[a-zA-Z][a-zA-Z][0-9][0-9]");
        private Regex mRegexGrid6 = new Regex(@"[a-zA-Z][a-zA-Z][0-9][0-9][a-zA-Z][a-zA-Z]");

        /// <summary>
        /// Case-sensitive alternation of two-letter codes; paired with a length-2 check, only an
        /// exact uppercase code such as "TX" counts as a state.
        /// </summary>
        private Regex mRegexUSA = new Regex("AL|AK|AZ|AR|CA|CO|CT|DE|FL|GA|HI|ID|IL|IN|IA|KS|KY|LA|ME|MD|MA|MI|MN|MS|MO|MT|NV|NH|NJ|NM|NY|NC|ND|OH|OK|OR|PA|RI|SC|SD|TN|TX|UT|VT|VA|WA|WV|WI|WY|NE");
        private Regex mRegexCanada = new Regex("AB|BC|MB|NB|NL|NS|NT|NU|ON|PE|QC|SK|YT");

        /// <summary>
        /// Stores a clone, so later edits to the caller's record don't change what is displayed or
        /// saved.
        /// </summary>
        public ADIFModel(eQSL qsl)
        {
            mQSLArray = new ArrayList();
            mQSLArray.Add((eQSL)qsl.Clone());
        }

        /// <summary>
        /// Copies the list itself but not the records in it, so adding or removing items in the
        /// caller's list afterwards has no effect here.
        /// </summary>
        public ADIFModel(ArrayList arrayQSLs)
        {
            mQSLArray = new ArrayList(arrayQSLs);
        }

        /// <summary>
        /// Returns an empty string when there is nothing to show; otherwise only the first record
        /// is described, one "Label: value" line each.
        /// </summary>
        public string GetQSLDetail()
        {
            if (mQSLArray == null || mQSLArray.Count == 0)
            {
                return "";
            }

            eQSL qsl = (eQSL)mQSLArray[0];
            StringBuilder sb = new StringBuilder();

            sb.Append(string.Format("Callsign:   {0}\r\n", qsl.Call));
            sb.Append(string.Format("Band:       {0}\r\n", qsl.Band));
            sb.Append(string.Format("Mode:       {0}\r\n", qsl.Mode));
            sb.Append(string.Format("Date:       {0}\r\n", qsl.Date));
            sb.Append(string.Format("UTC:        {0}\r\n", qsl.Time));
            // Optional fields produce a line only when they hold text, so missing values leave no
            // empty labels.
            if (qsl.Report != null && qsl.Report.Length > 0)
            {
                sb.Append(string.Format("RST:        {0}\r\n", qsl.Report));
            }
            if (qsl.Name != null && qsl.Name.Length > 0)
            {
                sb.Append(string.Format("Name:       {0}\r\n", qsl.Name));
            }
            if (qsl.QTH != null && qsl.QTH.Length > 0)
            {
                sb.Append(string.Format("QTH:        {0}\r\n", qsl.QTH));
            }
            if (qsl.Country != null && qsl.Country.Length > 0)
            {
                // A single-word country is printed as is; only a value with spaces is treated as a
                // bundle of location tokens.
                if (qsl.Country.Contains(" "))
                {
                    bool isUsa = false;
                    bool isCanada = false;
                    bool hasState = false;
                    string country = "";
                    string county = "";

                    // Tokens are read left to right and each one goes into the first branch it
                    // fits; example "USA Travis County TX EM10" gives State TX, Gridsquare EM10,
                    // County "Travis County", Country USA, in that output order.
                    string[] countryDetailArray = qsl.Country.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (var item in countryDetailArray)
                    {
                        // A grid locator ends the scan, so any tokens after it are ignored; its
                        // line is written at once, ahead of County and Country.
                        if ((item.Length == 4 && mRegexGrid4.IsMatch(item)) || (item.Length == 6 && mRegexGrid6.IsMatch(item)))
                        {
                            sb.Append(string.Format("Gridsquare: {0}\r\n", item));
                            break;
                        }

                        // Only the first state code is used; a later one falls through and becomes
                        // part of the country or county text.
                        if (!hasState && item.Length == 2 && mRegexUSA.IsMatch(item))
                        {
                            sb.Append(string.Format("State:      {0}\r\n", item));
                            hasState = true;
                        }
                        else if (!isCanada && item.Length == 2 && mRegexCanada.IsMatch(item))
                        {
                            sb.Append(string.Format("Province:   {0}\r\n", item));
                            isCanada = true;
                        }
                        else if (item.ToUpper() == "USA")
                        {
                            isUsa = true;
                            country = item;
                        }
                        else if (item.ToUpper() == "CANADA")
                        {
                            isCanada = true;
                            country = item;
                        }
                        else
                        {
                            // Before "USA" is seen plain words build the country name; after it
                            // they build the county name.
                            if (!isUsa)
                            {
                                if (country != "")
                                {
                                    country += " ";
                                }
                                country += item;
                            }
                            else
                            {
                                if (county != "")
                                {
                                    county += " ";
                                }
                                county += item;
                            }
                        }
                    }
                    // County is only printed for US locations, and Country is always printed, even
                    // when it ended up empty.
                    if (isUsa && county != "")
                    {
                        sb.Append(string.Format("County:     {0}\r\n", county));
                    }
                    sb.Append(string.Format("Country:    {0}\r\n", country));
                }
                else
                {
                    sb.Append(string.Format("Country:    {0}\r\n", qsl.Country));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Writes nothing and creates no file when the list is empty; otherwise an existing file at
        /// the path is overwritten.
        /// </summary>
        public void Save(string filePath)
        {
            if (mQSLArray.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                using (var sw = new StreamWriter(filePath))
                {
                    // Any exception while writing ends the loop and is discarded, so the file
                    // keeps the header and the records already written; errors from opening the
                    // file are outside this block and reach the caller.
                    try
                    {
                        sw.Write(header);
                        bool isUsa;
                        bool isCanada;
                        bool hasState;
                        string country;
                        string county;
                        foreach (eQSL qsl in mQSLArray)
                        {
                            // Call, Band, Mode, Date and Time are required here: their Length is
                            // read without a null check.
                            sb.Append(string.Format("<CALL:{0}>{1} ", qsl.Call.Length, qsl.Call));
                            sb.Append(string.Format("<BAND:{0}>{1} ", qsl.Band.Length, qsl.Band));
                            sb.Append(string.Format("<MODE:{0}>{1} ", qsl.Mode.Length, qsl.Mode));
                            sb.Append(string.Format("<QSO_DATE:{0}>{1} ", qsl.Date.Length, qsl.Date));
                            sb.Append(string.Format("<TIME_ON:{0}>{1} ", qsl.Time.Length, qsl.Time));

                            if (qsl.Report != null && qsl.Report.Length > 0)
                            {
                                sb.Append(string.Format("<RST_RCVD:{0}>{1} ", qsl.Report.Length, qsl.Report));
                            }
                            if (qsl.Name != null && qsl.Name.Length > 0)
                            {
                                sb.Append(string.Format("<NAME:{0}>{1} ", qsl.Name.Length, qsl.Name));
                            }
                            if (qsl.QTH != null && qsl.QTH.Length > 0)
                            {
                                sb.Append(string.Format("<QTH:{0}>{1} ", qsl.QTH.Length, qsl.QTH));
                            }
                            if (qsl.Country != null && qsl.Country.Length > 0)
                            {
                                // Same token parsing as GetQSLDetail, but each part becomes an
                                // ADIF tag carrying the character length of its value.
                                if (qsl.Country.Contains(" "))
                                {
                                    // Reset per record so flags and text from the previous QSO
                                    // don't leak into this one.
                                    isUsa = false;
                                    isCanada = false;
                                    hasState = false;
                                    country = "";
                                    county = "";

                                    string[] countryDetailArray = qsl.Country.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

                                    foreach (var item in countryDetailArray)
                                    {
                                        if ((item.Length == 4 && mRegexGrid4.IsMatch(item)) || (item.Length == 6 && mRegexGrid6.IsMatch(item)))
                                        {
                                            sb.Append(string.Format("<GRIDSQUARE:{0}>{1} ", item.Length, item));
                                            break;
                                        }

                                        if (!hasState && item.Length == 2 && mRegexUSA.IsMatch(item))
                                        {
                                            sb.Append(string.Format("<STATE:{0}>{1} ", item.Length, item));
                                            hasState = true;
                                        }
                                        else if (!isCanada && item.Length == 2 && mRegexCanada.IsMatch(item))
                                        {
                                            sb.Append(string.Format("<VE_PROV:{0}>{1} ", item.Length, item));
                                            isCanada = true;
                                        }
                                        else if (item.ToUpper() == "USA")
                                        {
                                            isUsa = true;
                                            country = item;
                                        }
                                        else if (item.ToUpper() == "CANADA")
                                        {
                                            isCanada = true;
                                            country = item;
                                        }
                                        else
                                        {
                                            if (!isUsa)
                                            {
                                                if (country != "")
                                                {
                                                    country += " ";
                                                }
                                                country += item;
                                            }
                                            else 
                                            {
                                                if (county != "")
                                                {
                                                    county += " ";
                                                }
                                                county += item;
                                            }
                                        }
                                    }
                                    if (isUsa && county != "")
                                    {
                                        sb.Append(string.Format("<COUNTY:{0}>{1} ", county.Length, county));
                                    }
                                    sb.Append(string.Format("<COUNTRY:{0}>{1} ", country.Length, country));
                                }
                                else
                                {
                                    sb.Append(string.Format("<COUNTRY:{0}>{1} ", qsl.Country.Length, qsl.Country));
                                }
                            }

                            // Each record is marked as received through eQSL and closed with EOR,
                            // one record per line.
                            sb.Append("<EQSL_QSL_RCVD:1>Y <EOR>\r\n");

                            // Each record is written as soon as it is built and the builder is
                            // cleared, so memory stays bounded by one record.
                            sw.Write(sb.ToString());
                            sb.Clear();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

    }


}
