namespace Peldatro.Core {
    using System.Diagnostics;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class ErrorMessages {
		private static global::System.Resources.ResourceManager resourceMan;

		private static global::System.Globalization.CultureInfo resourceCulture;

		internal ErrorMessages() {
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if ((resourceMan == null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Core.ErrorMessages", typeof(ErrorMessages).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}

		internal static string ArgumentInvalidException {
			get {
				return ResourceManager.GetString("ArgumentInvalidException", resourceCulture);
			}
		}

		internal static string ArgumentInvalidExceptionWithValue {
			get {
				return ResourceManager.GetString("ArgumentInvalidExceptionWithValue", resourceCulture);
			}
		}

		internal static string ArgumentOutOfRangeExceptionWithRange {
			get {
				return ResourceManager.GetString("ArgumentOutOfRangeExceptionWithRange", resourceCulture);
			}
		}

		internal static string AsyncOperationAlreadyRunningException {
			get {
				return ResourceManager.GetString("AsyncOperationAlreadyRunningException", resourceCulture);
			}
		}

		internal static string ByteArrayToStructureException {
			get {
				return ResourceManager.GetString("ByteArrayToStructureException", resourceCulture);
			}
		}

		internal static string DisposeException {
			get {
				return ResourceManager.GetString("DisposeException", resourceCulture);
			}
		}

		internal static string EnumValueIsUnexpectedException {
			get {
				return ResourceManager.GetString("EnumValueIsUnexpectedException", resourceCulture);
			}
		}

		internal static string GeneralEventProcessingException {
			get {
				return ResourceManager.GetString("GeneralEventProcessingException", resourceCulture);
			}
		}

		internal static string GeneralEventProcessingExceptionWithSubscriber {
			get {
				return ResourceManager.GetString("GeneralEventProcessingExceptionWithSubscriber", resourceCulture);
			}
		}

		internal static string HexConvertException {
			get {
				return ResourceManager.GetString("HexConvertException", resourceCulture);
			}
		}

		internal static string NotEnoughBufferDataException {
			get {
				return ResourceManager.GetString("NotEnoughBufferDataException", resourceCulture);
			}
		}

		internal static string ObjectAlreadyExistsException {
			get {
				return ResourceManager.GetString("ObjectAlreadyExistsException", resourceCulture);
			}
		}

		internal static string ObjectAlreadyRunningException {
			get {
				return ResourceManager.GetString("ObjectAlreadyRunningException", resourceCulture);
			}
		}

		internal static string ObjectCreatingException {
			get {
				return ResourceManager.GetString("ObjectCreatingException", resourceCulture);
			}
		}

		internal static string ObjectCreatingExceptionNoParams {
			get {
				return ResourceManager.GetString("ObjectCreatingExceptionNoParams", resourceCulture);
			}
		}

		internal static string ObjectNotInitializedException {
			get {
				return ResourceManager.GetString("ObjectNotInitializedException", resourceCulture);
			}
		}

		internal static string ParameterNotSupportedException {
			get {
				return ResourceManager.GetString("ParameterNotSupportedException", resourceCulture);
			}
		}

		internal static string PropertyAlreadySetException {
			get {
				return ResourceManager.GetString("PropertyAlreadySetException", resourceCulture);
			}
		}

		internal static string PropertyInvalidException {
			get {
				return ResourceManager.GetString("PropertyInvalidException", resourceCulture);
			}
		}

		internal static string PropertyInvalidExceptionWithValue {
			get {
				return ResourceManager.GetString("PropertyInvalidExceptionWithValue", resourceCulture);
			}
		}

		internal static string PropertyNotSetException {
			get {
				return ResourceManager.GetString("PropertyNotSetException", resourceCulture);
			}
		}

		internal static string RangeInvalidException {
			get {
				return ResourceManager.GetString("RangeInvalidException", resourceCulture);
			}
		}

		internal static string StructureToByteArrayException {
			get {
				return ResourceManager.GetString("StructureToByteArrayException", resourceCulture);
			}
		}

		internal static string WrongChecksumException {
			get {
				return ResourceManager.GetString("WrongChecksumException", resourceCulture);
			}
		}
	}
}
