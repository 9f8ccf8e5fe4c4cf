namespace Peldatro.Core {
    using System.Diagnostics;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    public class CommonErrorMessages {

		private static global::System.Resources.ResourceManager resourceMan;

		internal CommonErrorMessages() {
		}

		public static global::System.Resources.ResourceManager ResourceManager {
			get {
				if ((resourceMan == null)) {
					resourceMan = new global::System.Resources.ResourceManager("Peldatro.Core.CommonErrorMessages", typeof(CommonErrorMessages).Assembly);
				}
				return resourceMan;
			}
		}

		public static string OperationAlreadyRunning {
			get {
				return ResourceManager.GetString("OperationAlreadyRunning");
			}
		}
	}
}
