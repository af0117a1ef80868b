namespace FenveRex.Extentions.IFC {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class IfcShapeNames {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal IfcShapeNames() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenveRex.Extentions.IFC.IfcShapeNames", typeof(IfcShapeNames).Assembly);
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
        
        internal static string OvalDuct {
            get {
                return ResourceManager.GetString("OvalDuct", resourceCulture);
            }
        }
        
        internal static string PipeTypes {
            get {
                return ResourceManager.GetString("PipeTypes", resourceCulture);
            }
        }
        
        internal static string RectangularDuct {
            get {
                return ResourceManager.GetString("RectangularDuct", resourceCulture);
            }
        }
        
        internal static string RoundDuct {
            get {
                return ResourceManager.GetString("RoundDuct", resourceCulture);
            }
        }
    }
}
