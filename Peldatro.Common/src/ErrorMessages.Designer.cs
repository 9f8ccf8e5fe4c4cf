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

		internal static string ConnectSharedFolderException {
			get { return ResourceManager.GetString("ConnectSharedFolderException"); }
		}

		internal static string DisconnectSharedFolderException {
			get { return ResourceManager.GetString("DisconnectSharedFolderException"); }
		}

		internal static string EventCannotBeCancelledException {
			get { return ResourceManager.GetString("EventCannotBeCancelledException"); }
		}

		internal static string GetInterfaceIndexError {
			get { return ResourceManager.GetString("GetInterfaceIndexError"); }
		}

		internal static string HexRepresentationToByteException {
			get { return ResourceManager.GetString("HexRepresentationToByteException"); }
		}

		internal static string InvalidParametersFolderException {
			get { return ResourceManager.GetString("InvalidParametersFolderException"); }
		}

		internal static string MailClientIsNotExistException {
			get { return ResourceManager.GetString("MailClientIsNotExistException"); }
		}

		internal static string ObjectAlreadyExistsException {
			get { return ResourceManager.GetString("ObjectAlreadyExistsException"); }
		}

		internal static string ObjectNotFoundException {
			get { return ResourceManager.GetString("ObjectNotFoundException"); }
		}

		internal static string SetThreadPoolThreadsException {
			get { return ResourceManager.GetString("SetThreadPoolThreadsException"); }
		}
	}
}
