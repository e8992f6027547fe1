/*
 * Models HTML attributes as name/value pairs with an optional delimiter character, plus a list
 * type that collects them. The list derives from the single-attribute type but keeps its entries
 * in its own ArrayList. Set either updates an entry found by case-insensitive name or appends a
 * new one. Names are stored as given and lowercased only when read.
 */
using System;
using System.Collections;

namespace eQSLMaster
{
	public class HtmlAttribute : ICloneable
	{
		string mName, mValue;
		/// <summary>
		/// The character '\0' is the value used when no delimiter is given, as the two shorter
		/// constructors do.
		/// </summary>
		char mDelimiter;

		public HtmlAttribute( string name, string value, char delimiter )
		{
			mName = name;
			mValue = value;
			mDelimiter = delimiter;
		}

		public HtmlAttribute()
			: this( "", "", '\0' )
		{
		}

		public HtmlAttribute( string name, string value )
			: this( name, value, '\0' )
		{
		}

		public char Delimiter
		{
			get { return mDelimiter; }
			set { mDelimiter = value; }
		}

		public string Name
		{
			// The name is lowercased on every read, while mName keeps its original case, which is
			// also what Clone copies.
			get { return mName.ToLower(); }
			set { mName = value; }
		}

		public string Value
		{
			get { return mValue; }
			set { mValue = value; }
		}

		public virtual object Clone()
		{
			return new HtmlAttribute( mName, mValue, mDelimiter );
		}
	}

	public class HtmlAttributeList : HtmlAttribute
	{
		protected System.Collections.ArrayList mAtributeList;

		protected string mHtml;

		public override object Clone()
		{
			HtmlAttributeList newClone = new HtmlAttributeList();
			for ( int x = 0; x < mAtributeList.Count; x++ )
			{
				newClone.Add( (HtmlAttribute)this[ x ].Clone() );
			}
			return newClone;
		}

		public HtmlAttributeList()
			: base( "", "" )
		{
			mAtributeList = new ArrayList();
		}

		public void Add( HtmlAttribute att )
		{
			mAtributeList.Add( att );
		}

		public void Clear()
		{
			mAtributeList.Clear();
		}

		public bool IsEmpty()
		{
			return mAtributeList.Count <= 0;
		}

		public void Set( string name, string value )
		{
			if ( name == null )
			{
				return;
			}
			if ( value == null )
			{
				value = "";
			}
			// The lookup ignores case, so Set("HREF", x) updates an existing "href" entry instead
			// of adding a duplicate.
			HtmlAttribute att = this[ name ];

			if ( att == null )
			{
				att = new HtmlAttribute( name, value );
				Add( att );
			}
			else
			{
				att.Value = value;
			}
		}

		public int Count
		{
			get { return mAtributeList.Count; }
		}

		public ArrayList AttributeList
		{
			get { return mAtributeList; }
		}

		public HtmlAttribute this[ int index ]
		{
			get
			{
				// An index at or past Count returns null instead of throwing, and the string
				// indexer relies on this to end its scan.
				if ( index < mAtributeList.Count )
				{
					return (HtmlAttribute)mAtributeList[ index ];
				}
				return null;
			}
		}

		public HtmlAttribute this[ string index ]
		{
			get
			{
				// The scan starts at 0 and stops when the int indexer returns null, which is one
				// step past the last entry.
				for ( int x = 0; this[ x ] != null; x++ )
				{
					if ( this[ x ].Name.ToLower().Equals( index.ToLower() ) )
					{
						return this[ x ];
					}
				}
				return null;
			}
		}

		public string Html
		{
			get { return mHtml; }
			set { mHtml = value; }
		}
	}
}
