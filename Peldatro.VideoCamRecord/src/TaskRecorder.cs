/*
 * Bundles a record manager, a recorder and a record type into one disposable unit, and disposing
 * it releases only the recorder. It follows the standard dispose pattern, so an explicit Dispose
 * or the finalizer both route through Dispose(bool).
 */
using System;



namespace Peldatro.VideoCamRecord
{
	public class TaskRecorder : IDisposable
	{
		private readonly object[] auxiliaryObjects;



		#region Properties

		private readonly IRecordManager _recordManager;
		public IRecordManager RecordManager
		{
			get { return _recordManager; }
		}

		private readonly IRecorder _recorder;
		public IRecorder Recorder
		{
			get { return _recorder; }
		}

		private readonly VideoSource.RecordType _recordType;
		public VideoSource.RecordType RecordType
		{
			get { return _recordType; }
		}

		#endregion



		#region Constructor

		/// <summary>
		/// Passes an empty array, so this overload never leaves auxiliaryObjects null.
		/// </summary>
		public TaskRecorder(IRecordManager recordManager , IRecorder recorder , VideoSource.RecordType recordType) : this(recordManager , recorder , recordType , new object[] { }) { }

		public TaskRecorder(IRecordManager recordManager , IRecorder recorder , VideoSource.RecordType recordType , object[] auxiliaryObjects)
		{
			this._recordManager = recordManager;
			this._recorder = recorder;
			this._recordType = recordType;
			this.auxiliaryObjects = auxiliaryObjects;
		}

		#endregion



		#region IDisposable members


		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}


		protected virtual void Dispose( bool disposing )
		{
			if ( disposing )
			{
				// The record manager is left alone and stays with its owner.
				this.Recorder.Dispose();
			}
		}

		/// <summary>
		/// Runs only if Dispose was never called, because Dispose suppresses finalization; passing
		/// false skips the recorder, which may already be finalized.
		/// </summary>
		~TaskRecorder() { Dispose( false ); }

		#endregion
	}
}
