using System;

namespace eQSLMaster
{
    /// <summary>Represents the data in an eQSL entry.</summary>
    public class eQSL : ICloneable
    {
        /// <summary>
        /// Date, time, band and report are kept as raw text and never parsed, so any sorting or
        /// comparison on them is textual.
        /// </summary>
        private string mQSLID;
        private string mHamID;
        private string mURL;
        private string mCall;
        private string mDate;
        private string mTime;
        private string mBand;
        private string mMode;
        private string mName;
        private string mQTH;
        private string mCountry;
        private string mReport;
        private string mIcon;
        private bool mButtons;

        /// <summary>Initializes a new empty instance of the eQSL class.</summary>
        public eQSL()
        {
            // The string fields stay null in an empty record, so callers reading one must allow
            // for null.
            mButtons = false;
        }

        /// <summary>Initializes a new populated instance of the eQSL class.</summary>
        /// <param name="qslid">Disk resident name.</param>
        /// <param name="hamId">Operators HAM ID.</param>
        /// <param name="url">Generated label URL.</param>
        /// <param name="call">Call sign.</param>
        /// <param name="date">Date.</param>
        /// <param name="time">Time.</param>
        /// <param name="band">Frequency band.</param>
        /// <param name="mode">Operational mode.</param>
        /// <param name="name">Operators name.</param>
        /// <param name="qth">QTH.</param>
        /// <param name="country">Country.</param>
        /// <param name="report">RS/RST report.</param>
        /// <param name="icon">Generated buttons/icons URL.</param>
        /// <param name="buttons">Non-text buttons.</param>
        public eQSL(string qslid, string hamId, string url, string call, string date, string time, string band, string mode, string name, string qth, string country, string report, string icon,
            bool buttons)
        {
            // Values are stored as given, with no checks, so null or empty text passes straight
            // through. Thirteen of the parameters are strings, so swapping two of them still
            // compiles. Keep the argument order in Clone matched to this signature.
            mQSLID = qslid;
            mHamID = hamId;
            mURL = url;
            mCall = call;
            mDate = date;
            mTime = time;
            mBand = band;
            mMode = mode;
            mName = name;
            mQTH = qth;
            mCountry = country;
            mReport = report;
            mIcon = icon;
            mButtons = buttons;
        }

        /// <summary>Gets or sets disk resident name.</summary>
        public string QSLID { get => mQSLID; set => mQSLID = value; }
        /// <summary>Gets or sets operators HAM ID.</summary>
        public string HamID { get => mHamID; set => mHamID = value; }
        /// <summary>Gets or sets generated label URL.</summary>
        public string URL { get => mURL; set => mURL = value; }
        /// <summary>Gets or sets call sign.</summary>
        public string Call { get => mCall; set => mCall = value; }
        /// <summary>Gets or sets date.</summary>
        public string Date { get => mDate; set => mDate = value; }
        /// <summary>Gets or sets time.</summary>
        public string Time { get => mTime; set => mTime = value; }
        /// <summary>Gets or sets frequency band.</summary>
        public string Band { get => mBand; set => mBand = value; }
        /// <summary>Gets or sets operational mode.</summary>
        public string Mode { get => mMode; set => mMode = value; }
        /// <summary>Gets or sets operators name.</summary>
        public string Name { get => mName; set => mName = value; }
        /// <summary>Gets or sets QTH.</summary>
        public string QTH { get => mQTH; set => mQTH = value; }
        /// <summary>Gets or sets country.</summary>
        public string Country { get => mCountry; set => mCountry = value; }
        /// <summary>Gets or sets RS/RST report.</summary>
        public string Report { get => mReport; set => mReport = value; }
        /// <summary>Gets or sets generated buttons/icons URL.</summary>
        public string Icon { get => mIcon; set => mIcon = value; }
        /// <summary>Gets or sets non-text buttons.</summary>
        public bool Buttons { get => mButtons; set => mButtons = value; }

        /// <summary>Returns a clone of this object.</summary>
        /// <returns>A clone of this object.</returns>
        public virtual object Clone()
        {
            // This always builds a base eQSL, so a derived class must override Clone to keep its
            // own type and extra fields. Strings are immutable, so copying references still gives
            // an independent record: setting a property on the clone leaves the original
            // unchanged.
            return new eQSL(mQSLID, mHamID, mURL, mCall, mDate, mTime, mBand, mMode, mName, mQTH, mCountry, mReport, mIcon, mButtons);
        }
    }
}
