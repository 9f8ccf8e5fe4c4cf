/*
 * Serializable holder for on-screen display bytes, a main-stream flag and a title, defaulting to
 * 0, true and an empty string.
 */
using System;

//=============================================================================
// CameraTypeSpecificParameters provides a class for storing B900
// camera configuration paremeters
//=============================================================================
namespace Peldatro.BSeries {	
	[Serializable]
	class CameraTypeSpecificParameters {
		public byte DateOSD = 0;
		public byte TimeOSD = 0;
		public byte WeekOSD = 0;
		public byte TitleOSD = 0;
		public byte BitrateOSD = 0;
		public bool isMainVideoStreamUsed = true;
		public string Title = "";
	}
}
