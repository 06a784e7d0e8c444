namespace FenraNix.Reports.Design.Resources {
    /// <summary>
    ///   Messages of the designer model validation, looked up in ExceptionNames.resx.
    /// </summary>
    internal class ExceptionNames {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal ExceptionNames() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenraNix.Reports.Design.Resources.ExceptionNames", typeof(ExceptionNames).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dictionary not found..
        /// </summary>
        internal static string DictionaryNotFoundException {
            get {
                return ResourceManager.GetString("DictionaryNotFoundException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The view has no columns..
        /// </summary>
        internal static string EmptyColumnCollectionException {
            get {
                return ResourceManager.GetString("EmptyColumnCollectionException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The column has no primitives..
        /// </summary>
        internal static string EmptyPrimitiveCollectionException {
            get {
                return ResourceManager.GetString("EmptyPrimitiveCollectionException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The primitive name equals the column name..
        /// </summary>
        internal static string PrimitiveNameEqualsPropertyNameException {
            get {
                return ResourceManager.GetString("PrimitiveNameEqualsPropertyNameException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type not found..
        /// </summary>
        internal static string TypeNotFoundException {
            get {
                return ResourceManager.GetString("TypeNotFoundException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View "{0}" does not exist..
        /// </summary>
        internal static string ViewNotExistsExceptionF {
            get {
                return ResourceManager.GetString("ViewNotExistsExceptionF", resourceCulture);
            }
        }
    }
}
