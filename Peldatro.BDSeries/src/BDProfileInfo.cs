/*
 * Profile entry for a BD-series device. It adds frame-skip, permission and fps flags, keeps its
 * resolution as a BDSeriesVideoResolutionFps, and applies an on/off rule tied to how profiles are
 * managed. GetAvailableStreamType reads a list of these profiles and derives the device stream
 * mode from how many are enabled and which video formats they use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;

namespace Peldatro.BDSeries
{
	[Serializable]
	[TypeConverter(typeof(Peldatro.Camera.PropertySorter))]
    public class BDProfileInfo : VideoProfileInfo   
	{            
        private ProfileManagement pManagement;
        private BDSeriesVideoResolutionFps resolution = new BDSeriesVideoResolutionFps();
        /// <summary>
        /// Backing flag for the CanBeTurnedOn setter; the getter combines it with a further rule.
        /// </summary>
        private bool canBeTurnedOff = true;

        public BDProfileInfo(int index, ProfileManagement pType) : base(index)
        {           
            pManagement = pType;
        }

        /// <summary>
        /// Private copy constructor used by Clone; inherited state comes from the base copy
        /// constructor.
        /// </summary>
        BDProfileInfo(BDProfileInfo profile) : base(profile)
        {
            FrameSkip = profile.FrameSkip;
            IsRightFps = profile.IsRightFps;
            IsDifferentPermissions = profile.IsDifferentPermissions;
            pManagement = profile.pManagement;
        }

		public override object Clone()
		{
            return new BDProfileInfo(this);
		}

        public override bool CanBeTurnedOn
        {
            // With XML-managed profiles, the profile at index 0 reports false whatever value was
            // set.
            get { return canBeTurnedOff && (pManagement != ProfileManagement.XmlProfiles || Index != 0); }
            set { canBeTurnedOff = value; }
        }
        
        public int FrameSkip { get; set; }

        public bool IsRightFps { get; set; }

        public bool IsDifferentPermissions { get; set; }

        public string ResolutionDescription { get { return this.resolution.Name; } }

        public override VideoResolution Resolution
        {
            get
            {
                return resolution;
            }
            set
            {
                // Null is ignored, so the resolution is never null. A BD-series instance is stored
                // as the same object; any other resolution is wrapped in a new
                // BDSeriesVideoResolutionFps.
                if (value != null)
                {
                    var bdSeriesVideoResolutionFps = value as BDSeriesVideoResolutionFps;
                    if(bdSeriesVideoResolutionFps != null)
                    {
                        resolution = bdSeriesVideoResolutionFps;
                    }
                    else
                    {
                        resolution = new BDSeriesVideoResolutionFps(value);
                    }                    
                }
            }
        }      

        public BDSeriesVideoResolutionFps BDResolution { get { return resolution; } }

        /// <summary>
        /// Counts the enabled profiles. One, three or four map straight to a type, two depends on
        /// formats and permissions, and zero or more than four stay Undefined. A null list throws
        /// from Where.
        /// </summary>
        public static StreamType GetAvailableStreamType(List<BDProfileInfo> profiles)
        {
            StreamType streamType = StreamType.Undefined;
            var availableProfiles = profiles.Where(p => p.IsEnable).ToList();
            int availableCount = availableProfiles.Count;
            //1 stream
            if (availableCount == 1)
            {
                // Any single non-MJPEG format is reported as SingleH264.
                if (availableProfiles.FirstOrDefault().VideoFormat == StreamFormat.MJPEG)
                {
                    streamType = StreamType.SingleMjpeg;
                }
                else
                {
                    streamType = StreamType.SingleH264;
                }
            }
            //2 stream           
            else if (availableCount == 2)
            {
                // Only the first enabled profile's permission flag is checked. Example: two
                // enabled, first flagged, formats MJPEG and MPEG4 gives DualSecondMpeg4; MJPEG
                // with a non-MPEG4 format gives DualSecondMjpeg.
                if (availableProfiles.First().IsDifferentPermissions)
                {                  
                    if (availableProfiles.Where(p => p.VideoFormat == StreamFormat.MJPEG).ToList().Count > 0)
                    {
                        if (availableProfiles.Where(p => p.VideoFormat == StreamFormat.MPEG4).ToList().Count > 0)
                        {
                            streamType = StreamType.DualSecondMpeg4;
                        }
                        else
                        {
                            streamType = StreamType.DualSecondMjpeg;
                        }
                    }
                    else
                    {
                        streamType = StreamType.Dual;
                    }
                }
                else
                {
                    streamType = StreamType.Dual;
                }
            }
            //3 stream
            else if (availableCount == 3)
            {
                streamType = StreamType.Triple;
            }
            //4 stream
            else if(availableCount == 4)
            {
                streamType = StreamType.Quadplex;
            }           

            return streamType;
        }

		                
	}
}
