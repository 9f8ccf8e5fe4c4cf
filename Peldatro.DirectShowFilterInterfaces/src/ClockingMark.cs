/*
 * Holds one DateTime value in a mutable struct with a public field.
 */
using System;

namespace Peldatro.DirectShowFilterInterfaces
{
	public struct ClockingMark
	{

		public ClockingMark(DateTime value)
		{
			this.value = value;
		}
		public DateTime value;
	}
}
