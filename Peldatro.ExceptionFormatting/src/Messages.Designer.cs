namespace Peldatro.ExceptionFormatting {
    /// <summary>Strongly-typed access to the strings of Messages.resx.</summary>
    internal class Messages {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("Peldatro.ExceptionFormatting.Messages", typeof(Messages).Assembly);
				return resourceMan;
			}
		}

		internal static string Class {
			get { return ResourceManager.GetString("Class"); }
		}

		internal static string MessageMissing {
			get { return ResourceManager.GetString("MessageMissing"); }
		}

		internal static string Method {
			get { return ResourceManager.GetString("Method"); }
		}

		internal static string NotDefined {
			get { return ResourceManager.GetString("NotDefined"); }
		}
	}
}
