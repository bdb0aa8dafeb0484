namespace VisualLibrary.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResourcesOverall {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourcesOverall() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VisualLibrary.Properties.ResourcesOverall", typeof(ResourcesOverall).Assembly);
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
        
        public static string B {
            get {
                return ResourceManager.GetString("B", resourceCulture);
            }
        }
        
        public static string BlackTheme {
            get {
                return ResourceManager.GetString("BlackTheme", resourceCulture);
            }
        }
        
        public static string BlueGradientTheme {
            get {
                return ResourceManager.GetString("BlueGradientTheme", resourceCulture);
            }
        }
        
        public static string BlueTheme {
            get {
                return ResourceManager.GetString("BlueTheme", resourceCulture);
            }
        }
        
        public static string BrownGradientTheme {
            get {
                return ResourceManager.GetString("BrownGradientTheme", resourceCulture);
            }
        }
        
        public static string BrownTheme {
            get {
                return ResourceManager.GetString("BrownTheme", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string CopyAll {
            get {
                return ResourceManager.GetString("CopyAll", resourceCulture);
            }
        }
        
        public static string ETypeTextSize_Larger {
            get {
                return ResourceManager.GetString("ETypeTextSize_Larger", resourceCulture);
            }
        }
        
        public static string ETypeTextSize_Largest {
            get {
                return ResourceManager.GetString("ETypeTextSize_Largest", resourceCulture);
            }
        }
        
        public static string ETypeTextSize_Medium {
            get {
                return ResourceManager.GetString("ETypeTextSize_Medium", resourceCulture);
            }
        }
        
        public static string ETypeTextSize_Smaller {
            get {
                return ResourceManager.GetString("ETypeTextSize_Smaller", resourceCulture);
            }
        }
        
        public static string ETypeTextSize_Smallest {
            get {
                return ResourceManager.GetString("ETypeTextSize_Smallest", resourceCulture);
            }
        }
        
        public static string Error_Unknown {
            get {
                return ResourceManager.GetString("Error_Unknown", resourceCulture);
            }
        }
        
        public static string ExporttoExcel {
            get {
                return ResourceManager.GetString("ExporttoExcel", resourceCulture);
            }
        }
        
        public static string ForegroundNegativeARGB {
            get {
                return ResourceManager.GetString("ForegroundNegativeARGB", resourceCulture);
            }
        }
        
        public static string ForegroundPositiveARGB {
            get {
                return ResourceManager.GetString("ForegroundPositiveARGB", resourceCulture);
            }
        }
        
        public static string GreenGradientTheme {
            get {
                return ResourceManager.GetString("GreenGradientTheme", resourceCulture);
            }
        }
        
        public static string GreenTheme {
            get {
                return ResourceManager.GetString("GreenTheme", resourceCulture);
            }
        }
        
        public static string K {
            get {
                return ResourceManager.GetString("K", resourceCulture);
            }
        }
        
        public static string M {
            get {
                return ResourceManager.GetString("M", resourceCulture);
            }
        }
        
        public static string NoTheme {
            get {
                return ResourceManager.GetString("NoTheme", resourceCulture);
            }
        }
        
        public static string T {
            get {
                return ResourceManager.GetString("T", resourceCulture);
            }
        }
        
        public static string TealGradientTheme {
            get {
                return ResourceManager.GetString("TealGradientTheme", resourceCulture);
            }
        }
        
        public static string TextSize {
            get {
                return ResourceManager.GetString("TextSize", resourceCulture);
            }
        }
        
        public static string Themes {
            get {
                return ResourceManager.GetString("Themes", resourceCulture);
            }
        }
        
        public static string WetAsphaltStripesTheme {
            get {
                return ResourceManager.GetString("WetAsphaltStripesTheme", resourceCulture);
            }
        }
        
        public static string WhiteGradientTheme {
            get {
                return ResourceManager.GetString("WhiteGradientTheme", resourceCulture);
            }
        }
        
        public static string WhiteTheme {
            get {
                return ResourceManager.GetString("WhiteTheme", resourceCulture);
            }
        }
    }
}
