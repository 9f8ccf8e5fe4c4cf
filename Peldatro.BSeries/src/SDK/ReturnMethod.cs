/*
 * Returns a method's result together with an optional exception, so callers check Error instead of
 * catching it; constructors set either, both or neither.
 */
using System;

namespace Peldatro.BSeries.SDK
{
	
	public class ReturnMethod<T>
	{
		public Exception Error {get;set;}
		public T Parameter {get;set;}
		
		public ReturnMethod()
		{
		}
		
		public ReturnMethod(Exception error)
		{
			this.Error = error;
		}
		
		public ReturnMethod(T parameter)
		{
			this.Parameter = parameter;
		}

		public ReturnMethod(Exception error, T parameter)
		{
			this.Error = error;
			this.Parameter = parameter;
		}
		
	}
}
