namespace Peldatro {
    /// <summary>Strongly-typed access to the strings of Messages.resx.</summary>
    internal class Messages {
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (resourceMan == null)
					resourceMan = new global::System.Resources.ResourceManager("Peldatro.Messages", typeof(Messages).Assembly);
				return resourceMan;
			}
		}

		internal static string MSG_PromptForCredentialsText {
			get { return ResourceManager.GetString("MSG_PromptForCredentialsText"); }
		}

		internal static string MSG_PromptForWindowsCredentialsCaptionText {
			get { return ResourceManager.GetString("MSG_PromptForWindowsCredentialsCaptionText"); }
		}

		internal static string MSG_PromptForWindowsCredentialsMessageText {
			get { return ResourceManager.GetString("MSG_PromptForWindowsCredentialsMessageText"); }
		}
	}
}
