/*
 * Holds a page's URL, title and HTML text, with a clone that trims each string.
 */
using System;

namespace eQSLMaster
{
	class PageLink : ICloneable
	{
		public PageLink() {}

		public PageLink(string URL, string title, string html)
		{
			mURL = URL;
			mTitle = title;
			mHtml = html;
		}
		private string mURL;
		public string URL
		{
			get{ return mURL; }
			set{ mURL = value; }
		}

		private string mTitle;
		public string Title
		{
			get{ return mTitle; }
			set{ mTitle = value; }
		}

		private string mHtml;
		public string Html
		{
			get{ return mHtml; }
			set{ mHtml = value; }
		}

		/// <summary>
		/// Trims all three strings into a new PageLink, so Clone throws if any is null, as after
		/// the empty constructor.
		/// </summary>
		public virtual object Clone()
		{
			return new PageLink( 
				mURL.Trim(),
				mTitle.Trim(),
				mHtml.Trim() );
		}
	}
}
