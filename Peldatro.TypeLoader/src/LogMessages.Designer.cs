namespace Peldatro {
    /// <summary>Strongly-typed access to the strings of LogMessages.resx.</summary>
    internal class LogMessages {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("Peldatro.LogMessages", typeof(LogMessages).Assembly);
				return resourceMan;
			}
		}

		internal static string Log_GetExportedTypesError {
			get { return ResourceManager.GetString("Log_GetExportedTypesError"); }
		}
	}
}
