/*
 * Holds public count and duration fields that callers update themselves, with AvgDuration giving
 * their mean.
 */
using Peldatro.Core;
using System.Windows.Forms;

namespace Peldatro.FilePlayerEx
{
  public class OperationStatistic
	{
    public int count;
    public double totalDuration;
    public double minDuration;
    public double maxDuration;

    public double AvgDuration
    {
			get
			{
				// Returning zero when the count is zero avoids dividing by zero; for example, 4
				// runs totalling 2.0 give 0.5.
				if (count == 0) return 0;
				return totalDuration / (double)count;
			}

		}

    public virtual void Reset()
    {
			count = 0;
			totalDuration = minDuration = maxDuration = 0;
		}

	}
}
