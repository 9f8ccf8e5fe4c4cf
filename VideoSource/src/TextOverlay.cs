using System;

namespace VideoSource
{
    /// <summary>
    /// Displayed text information options.
    /// </summary>
    [Serializable]
    public class TextOverlay : IAMTextOverlay
    {
        protected string title;
        protected byte color;
        private bool isVisibleTitle;
        private bool isVisibleDate;
        private bool isVisibleTime;
        private bool isVisibleWeek;
        private bool isVisibleBitrate;

        #region IAMTextOverlay Members

        /// <summary>
        /// Just camera text overlay.
        /// </summary>
        public virtual string Title
        {
            get
            {
                return title;
            }

            set
            {
                title = value;
                // Clearing the title also hides it. Setting a non-empty title never turns
                // visibility back on, so callers must set IsVisibleTitle themselves.
                if (value == string.Empty)
                {
                    isVisibleTitle = false;
                }
            }
        }


        /// <summary>
        /// Color of text overlay.
        /// </summary>
        public virtual byte Color
        {
            get
            {
                return color;
            }

            set
            {
                color = value;
            }
        }

        /// <summary>
        /// Indicates that the text overlay is to displayed.
        /// </summary>
        public bool IsVisibleTitle
        {
            get { return isVisibleTitle; }
            set { isVisibleTitle = value; }
        }

        /// <summary>
        /// Indicates that the date is to displayed.
        /// </summary>
        public bool IsVisibleDate
        {
            get { return isVisibleDate; }
            set { isVisibleDate = value; }
        }

        /// <summary>
        /// Indicates that the time is to displayed.
        /// </summary>
        public bool IsVisibleTime
        {
            get { return isVisibleTime; }
            set { isVisibleTime = value; }
        }

        /// <summary>
        /// Indicates that the day of the week is to displayed.
        /// </summary>
        public bool IsVisibleWeek
        {
            get { return isVisibleWeek; }
            set { isVisibleWeek = value; }
        }

        /// <summary>
        /// Indicates that video's bitrate is to displayed.
        /// </summary>
        public bool IsVisibleBitrate
        {
            get { return isVisibleBitrate; }
            set { isVisibleBitrate = value; }
        }
        #endregion

        public TextOverlay()
        {
            this.title = string.Empty;
        }
        
        public TextOverlay(string title, byte color, bool isVisibleTitle, bool isVisibleDate, bool isVisibleTime, bool isVisibleWeek, bool isVisibleBitrate)
        {
            this.title = title;
            this.color = color;
            // An empty title always starts hidden, whatever isVisibleTitle is passed. A null title
            // is not equal to string.Empty, so it keeps the flag as passed.
            if (title == string.Empty)
            {
                this.isVisibleTitle = false;
            }
            else
            {
                this.isVisibleTitle = isVisibleTitle;
            }
            
            this.isVisibleDate = isVisibleDate;
            this.isVisibleTime = isVisibleTime;
            this.isVisibleWeek = isVisibleWeek;
            this.isVisibleBitrate = isVisibleBitrate;
        }

        public override bool Equals(object obj)
        {
            // Equality is decided by comparing hash codes, so it follows whatever GetHashCode
            // returns.
            return obj is TextOverlay && (obj.GetHashCode() == this.GetHashCode());
        }

        public override int GetHashCode()
        {
            // The hashes of all fields are combined; a null title contributes zero.
            int hash = (this.title == null) ? 0 : this.title.GetHashCode();
            hash = unchecked(hash * 31 + this.color.GetHashCode());
            hash = unchecked(hash * 31 + this.isVisibleTitle.GetHashCode());
            hash = unchecked(hash * 31 + this.isVisibleDate.GetHashCode());
            hash = unchecked(hash * 31 + this.isVisibleTime.GetHashCode());
            hash = unchecked(hash * 31 + this.isVisibleWeek.GetHashCode());
            hash = unchecked(hash * 31 + this.isVisibleBitrate.GetHashCode());
            return hash;
        }

        #region ICloneable Members

        /// <summary>
        /// A shallow copy is enough, since the fields are strings and value types.
        /// </summary>
        public virtual object Clone()
        {
            return this.MemberwiseClone();
        }

        #endregion
    }
}
