/*
 * Collects measurements into a minimum, a maximum, a running total and an average. The arithmetic
 * and the comparisons are handed to typed item objects, so the generic counter never adds,
 * compares or divides T itself. Each AddMeasurement replaces the stored total item with a new
 * item, and the Int and TimeSpan subclasses supply the operations. Reading the average, the total
 * or ToString before the first measurement throws InvalidOperationException.
 */
namespace Peldatro.Intercom.Recording
{
	public class PerfCounter<T>
	{
		public string Name { get; set; }
		public T MinValue { get; private set; }
		public T MaxValue { get; private set; }
		public int MeasurementsCount { get; private set; }
		/// <summary>
		/// Running sum kept as an item so Add and DivideBy can be called on it; null until the
		/// first measurement.
		/// </summary>
		private PerfCounterItem<T> _totalValue;
		
		public T AvgValue
		{
			get
			{
				if (_totalValue == null)
				{
					throw new System.InvalidOperationException("_totalValue == null");
				}
				// MeasurementsCount is at least 1 here, because _totalValue is set only in
				// AddMeasurement, which also increments the count. For example, a 300 ms total
				// over 3 measurements gives 100 ms.
				return _totalValue.DivideBy(MeasurementsCount).Value;
			}
		}

		public T TotalValue
		{
			get
			{
				if (_totalValue == null)
				{
					throw new System.InvalidOperationException("_totalValue == null");
				}
				return _totalValue.Value;
			}
		}

		public PerfCounter(string name)
		{
			Name = name;
		}

		public void AddMeasurement(PerfCounterItem<T> item)
		{
			// The first measurement seeds min, max and total with its own value, so later
			// comparisons start from a real value rather than default(T).
			if (MeasurementsCount == 0)
			{
				MaxValue = MinValue = item.Value;
				_totalValue = item;
			}
			else
			{
				if (item.IsGreaterThan(MaxValue))
				{
					MaxValue = item.Value;
				}
				else if (item.IsLessThan(MinValue))
				{
					MinValue = item.Value;
				}
				// Add returns a new item holding item.Value plus the previous total, e.g. 20 ms so
				// far plus a 5 ms item gives 25 ms.
				_totalValue = item.Add(_totalValue.Value);
			}
			++MeasurementsCount;
		}

		public override string ToString()
		{
			// Evaluates AvgValue and TotalValue, so it throws when no measurement was added.
			return string.Format("{0}: min = {1}, max = {2}, avg = {3}, total = {4} ({5} measurements).", Name, MinValue, MaxValue, AvgValue, TotalValue, MeasurementsCount);
		}
	}

	/// <summary>
	/// Operations return new items instead of changing Value, whose setter is private.
	/// </summary>
	public abstract class PerfCounterItem<U>
	{
		public U Value { get; private set; }
		
		public PerfCounterItem(U value)
		{
			Value = value;
		}

		public abstract PerfCounterItem<U> Add(U u);
		public abstract PerfCounterItem<U> DivideBy(int intVal);
		public abstract bool IsLessThan(U u);
		public abstract bool IsGreaterThan(U u);
	}

	public class PerfCounterItemInt : PerfCounterItem<int>
	{
		public PerfCounterItemInt(int value)
			: base(value)
		{
		}

		public override PerfCounterItem<int> Add(int u)
		{
			return new PerfCounterItemInt(Value + u);
		}

		public override PerfCounterItem<int> DivideBy(int intVal)
		{
			// Integer division truncates (10 / 3 gives 3), and dividing by zero throws
			// DivideByZeroException.
			return new PerfCounterItemInt(Value/intVal);
		}

		public override bool IsLessThan(int u)
		{
			return Value < u;
		}

		public override bool IsGreaterThan(int u)
		{
			return Value > u;
		}
	}

	public class PerfCounterItemTimeSpan : PerfCounterItem<System.TimeSpan>
	{
		public PerfCounterItemTimeSpan(System.TimeSpan value)
			: base(value)
		{
		}

		public override PerfCounterItem<System.TimeSpan> Add(System.TimeSpan u)
		{
			return new PerfCounterItemTimeSpan(Value + u);
		}

		public override PerfCounterItem<System.TimeSpan> DivideBy(int intVal)
		{
			// Divides TotalMilliseconds as a double and converts the result back to a TimeSpan.
			return new PerfCounterItemTimeSpan(System.TimeSpan.FromMilliseconds(Value.TotalMilliseconds / intVal));
		}

		public override bool IsLessThan(System.TimeSpan u)
		{
			return Value < u;
		}

		public override bool IsGreaterThan(System.TimeSpan u)
		{
			return Value > u;
		}
	}
}
