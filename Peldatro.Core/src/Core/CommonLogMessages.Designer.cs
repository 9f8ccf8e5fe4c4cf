namespace Peldatro.Core {
    using System.Diagnostics;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    public class CommonLogMessages {

		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal CommonLogMessages() {
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if ((resourceMan == null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Core.CommonLogMessages", typeof(CommonLogMessages).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		public static string ApplicationExited {
			get {
				return ResourceManager.GetString("ApplicationExited", resourceCulture);
			}
		}
		public static string ApplicationLaunched {
			get {
				return ResourceManager.GetString("ApplicationLaunched", resourceCulture);
			}
		}

		public static string DatabaseUpdateFinished {
			get {
				return ResourceManager.GetString("DatabaseUpdateFinished", resourceCulture);
			}
		}

		public static string DatabaseUpdateFinishedWithDurationSeconds {
			get {
				return ResourceManager.GetString("DatabaseUpdateFinishedWithDurationSeconds", resourceCulture);
			}
		}

		public static string DatabaseUpdateStarted {
			get {
				return ResourceManager.GetString("DatabaseUpdateStarted", resourceCulture);
			}
		}

		public static string ObjectCreated {
			get {
				return ResourceManager.GetString("ObjectCreated", resourceCulture);
			}
		}

		public static string ObjectDisposed {
			get {
				return ResourceManager.GetString("ObjectDisposed", resourceCulture);
			}
		}

		public static string OperationCompleted {
			get {
				return ResourceManager.GetString("OperationCompleted", resourceCulture);
			}
		}

		public static string OperationStarted {
			get {
				return ResourceManager.GetString("OperationStarted", resourceCulture);
			}
		}

		public static string ServiceStarted {
			get {
				return ResourceManager.GetString("ServiceStarted", resourceCulture);
			}
		}

		public static string ServiceStopped {
			get {
				return ResourceManager.GetString("ServiceStopped", resourceCulture);
			}
		}

		public static string TotalCreatedObjectsOfType {
			get {
				return ResourceManager.GetString("TotalCreatedObjectsOfType", resourceCulture);
			}
		}

		public static string TotalRemainingObjectsOfType {
			get {
				return ResourceManager.GetString("TotalRemainingObjectsOfType", resourceCulture);
			}
		}
	}
}
