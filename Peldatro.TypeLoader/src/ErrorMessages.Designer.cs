namespace Peldatro {
    /// <summary>Strongly-typed access to the strings of ErrorMessages.resx.</summary>
    internal class ErrorMessages {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("Peldatro.ErrorMessages", typeof(ErrorMessages).Assembly);
				return resourceMan;
			}
		}

		internal static string GetInterfaceImplementsTypesException {
			get { return ResourceManager.GetString("GetInterfaceImplementsTypesException"); }
		}
	}
}
