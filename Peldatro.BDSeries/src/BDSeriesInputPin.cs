/*
 * Pin that also carries a schedule index, which starts at -1.
 */
using Peldatro.Camera;

namespace Peldatro.BDSeries
{
	public class BDSeriesInputPin : Pin 
	{
        public int ScheduleIndex { get; set; }
        
		public BDSeriesInputPin()
		{
            this.ScheduleIndex = -1;
        }        		
	}
}
