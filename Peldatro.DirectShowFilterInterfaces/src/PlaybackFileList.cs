/*
 * Keeps playback files keyed by DateTime time tag, plus a separate tag list re-sorted on every add
 * so files can be walked in ascending or descending time. Files are added once per tag and read by
 * tag. GetFirstFile starts a walk and GetNextFile continues it by finding the current file's tag
 * with a case-insensitive name search, then returning the file at the next index. Copies of the
 * struct share the same ArrayList and Hashtable, so only Clone gives independent collections.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Peldatro.DirectShowFilterInterfaces
{
	[ComVisible(false)]
	public struct PlaybackFileList : ICloneable
	{
		private class TimetagsComparer : IComparer
		{
			/// <summary>
			/// The comparison result is multiplied by this value: 1 keeps earliest first, -1
			/// reverses so the latest tag sits at index 0.
			/// </summary>
			private int sortOrder = 1;
			public TimetagsComparer(int sortOrder)
			{
				this.sortOrder = sortOrder;
			}

			public int Compare(object x, object y)
			{
				return DateTime.Compare((DateTime)x, (DateTime)y)*sortOrder;
			}
		}
		private ArrayList timeTags;
		private IComparer timetagsComparer;
		private Hashtable fileNames;
		public bool isStartAcknowledgementRequired;
		private int sortOrder;
        
		public OnFileStartPlay fileStartPlayCallback;
		public OnFileEndPlay fileEndPlayCallback;
		/// <summary>
		/// A default-initialized instance has null collections and throws on use, so instances must
		/// come from this constructor.
		/// </summary>
		public PlaybackFileList( int sortOrder)
		{
			this.sortOrder = sortOrder;
			timeTags = new ArrayList();
			timetagsComparer = new TimetagsComparer( sortOrder);
			fileNames = new Hashtable();
			isStartAcknowledgementRequired = false;
			this.fileStartPlayCallback = null;
			this.fileEndPlayCallback = null;
		}
		public int Count
		{

			get
			{
				return timeTags.Count;
			}
		}
		public void AddFile( DateTime timeTag, string fileName)
		{
			// A repeated tag is ignored silently, keeping the first file name stored for it.
			if( !timeTags.Contains( timeTag))
			{
				//add
				timeTags.Add( timeTag);
				//sort
				timeTags.Sort( timetagsComparer);
				fileNames.Add( timeTag, fileName);
			}
		}
		public string this[ DateTime timeTag]
		{
			get
			{
				// An unknown tag yields an empty string rather than null.
				if( !fileNames.ContainsKey( timeTag))
					return string.Empty;
				return (string)fileNames[ timeTag];
			}
		}

		public string GetFirstFile( out DateTime timeTag)
		{
			// On an empty list the tag comes back as DateTime.MinValue and the name as an empty
			// string.
			timeTag = (timeTags.Count == 0) ? DateTime.MinValue : (DateTime)timeTags[ 0];
			
			if( timeTags.Count == 0)
				return string.Empty;
			return (string)fileNames[timeTags[0]];
		}
		public string GetNextFile( string curFileName, out DateTime timeTag)
		{
			timeTag = DateTime.MinValue;
			// ContainsValue is an exact, case-sensitive match, while the index lookup below
			// ignores case.
			if( !fileNames.ContainsValue( curFileName))
				return string.Empty;

			int index = GetTimeTagIndex( curFileName);
			if( index != -1 && index < timeTags.Count - 1)
				timeTag = (DateTime)timeTags[ index + 1];
			// MinValue serves as the "no next file" marker, so the last file or an unmatched name
			// returns an empty string.
			if( timeTag == DateTime.MinValue)
				return string.Empty;
			return (string)fileNames[ timeTag];
		}

		public bool isLastTimeTag( DateTime timeTag)
		{
			// An empty list counts as being at the last tag.
			return ( timeTags.Count == 0 || (DateTime)timeTags[timeTags.Count - 1] == timeTag);
		}
		public bool isLastFile( string fileName)
		{
			return ( timeTags.Count == 0 || fileNames.Count == 0 || (string)fileNames[ timeTags[ timeTags.Count - 1]] == fileName);
		}
		public void DeleteFile( string deletingFileName)
		{
			int index = GetTimeTagIndex( deletingFileName);
			if( index != -1)
			{
				fileNames.Remove( timeTags[ index]);
				timeTags.RemoveAt( index);
			}
		}
		private int GetTimeTagIndex( string fileName)
		{
			// Hashtable key order is not fixed, so when one name sits under several tags, which
			// tag matches is not determined.
			DateTime timetag = DateTime.MinValue;
			foreach( DateTime key in fileNames.Keys)
			{
				if( ((string)fileNames[ key]).ToLower() == fileName.ToLower())
				{
					timetag = key;
					break;
				}
			}
			return (timetag == DateTime.MinValue) ? -1 : timeTags.IndexOf( timetag);
		}

		#region ICloneable members
		/// <summary>
		/// Callback delegates are shared with the copy, while the tags and names are rebuilt
		/// through AddFile into new collections.
		/// </summary>
		public object Clone()
		{
			PlaybackFileList plFile = new PlaybackFileList( this.sortOrder);

			plFile.fileStartPlayCallback = this.fileStartPlayCallback;
			plFile.fileEndPlayCallback = this.fileEndPlayCallback;

			plFile.isStartAcknowledgementRequired = this.isStartAcknowledgementRequired;
			plFile.fileNames.Clear();
			plFile.timeTags.Clear();

			foreach( DateTime timetag in this.timeTags)
			{
				plFile.AddFile( timetag, (string)fileNames[ timetag]);
			}
			return plFile;
		}
		#endregion

	}

	public delegate void OnFileStartPlay(  string fileName, DateTime timeTag);
	public delegate void OnFileEndPlay( string fileName, DateTime timeTag);
}
