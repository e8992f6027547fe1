namespace eQSLMaster
{
	/// <summary>
	/// Walks an HTML text one piece at a time: a tag, a comment or the text between tags. It never
	/// throws on malformed input; an unclosed quote or tag simply runs to the end of the text.
	/// </summary>
	public class HtmlParser
	{
		public enum Parse
		{
			TEXT,
			TAG,
			COMMENT
		}

		private string mSource;
		private int mIndex;
		private HtmlAttributeList mTag;

		public HtmlParser( string source )
		{
			mSource = source ?? "";
			mIndex = 0;
			mTag = null;
		}

		public bool IsEnd()
		{
			return mIndex >= mSource.Length;
		}

		/// <summary>
		/// The tag read by the last DoParse that returned TAG: its name, its attributes and, as
		/// Html, the text that follows it up to the next tag.
		/// </summary>
		public HtmlAttributeList GetTag()
		{
			return mTag;
		}

		public Parse DoParse()
		{
			mTag = null;
			if( mSource[ mIndex ] == '<' && mIndex + 1 < mSource.Length )
			{
				if( string.CompareOrdinal( mSource, mIndex, "<!--", 0, 4 ) == 0 )
				{
					int end = mSource.IndexOf( "-->", mIndex + 4 );
					mIndex = ( end < 0 ) ? mSource.Length : end + 3;
					return Parse.COMMENT;
				}
				char next = mSource[ mIndex + 1 ];
				if( char.IsLetter( next ) || next == '/' || next == '!' )
				{
					ReadTag();
					return Parse.TAG;
				}
			}
			int nextTag = mSource.IndexOf( '<', mIndex + 1 );
			mIndex = ( nextTag < 0 ) ? mSource.Length : nextTag;
			return Parse.TEXT;
		}

		private void ReadTag()
		{
			mTag = new HtmlAttributeList();
			// The first character after '<' always belongs to the name, so "</a>" is named "/a".
			mIndex++;
			int start = mIndex++;
			ReadUntil( " \t\r\n>/" );
			mTag.Name = mSource.Substring( start, mIndex - start );

			while( !IsEnd() )
			{
				char c = mSource[ mIndex ];
				if( c == '>' )
				{
					mIndex++;
					break;
				}
				if( char.IsWhiteSpace( c ) || c == '/' || c == '=' )
				{
					mIndex++;
					continue;
				}
				string name = ReadUntil( " \t\r\n=>" );
				string value = "";
				char delimiter = '\0';
				SkipWhiteSpace();
				if( !IsEnd() && mSource[ mIndex ] == '=' )
				{
					mIndex++;
					SkipWhiteSpace();
					if( !IsEnd() && ( mSource[ mIndex ] == '"' || mSource[ mIndex ] == '\'' ) )
					{
						delimiter = mSource[ mIndex++ ];
						value = ReadUntil( delimiter.ToString() );
						if( !IsEnd() )
						{
							mIndex++;
						}
					}
					else
					{
						value = ReadUntil( " \t\r\n>" );
					}
				}
				mTag.Add( new HtmlAttribute( name, value, delimiter ) );
			}

			int nextTag = mSource.IndexOf( '<', mIndex );
			mTag.Html = mSource.Substring( mIndex, ( ( nextTag < 0 ) ? mSource.Length : nextTag ) - mIndex );
		}

		private string ReadUntil( string stops )
		{
			int start = mIndex;
			while( !IsEnd() && stops.IndexOf( mSource[ mIndex ] ) < 0 )
			{
				mIndex++;
			}
			return mSource.Substring( start, mIndex - start );
		}

		private void SkipWhiteSpace()
		{
			while( !IsEnd() && char.IsWhiteSpace( mSource[ mIndex ] ) )
			{
				mIndex++;
			}
		}
	}
}
