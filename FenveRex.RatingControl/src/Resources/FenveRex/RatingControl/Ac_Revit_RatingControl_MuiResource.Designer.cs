namespace FenveRex.RatingControl.Resources.FenveRex.RatingControl 
{
    
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Ac_Revit_RatingControl_MuiResource {//        The Class "Ac_Revit_RatingControl_MuiResource" is to support of "MuiResource".
        
      private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Ac_Revit_RatingControl_MuiResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenveRex.RatingControl.Resources.FenveRex.RatingControl.FenveRex.RatingControl" +
                            ".MuiResource", typeof(Ac_Revit_RatingControl_MuiResource).Assembly);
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
        
        /// <summary>
        ///   "OK" .
        /// </summary>
        internal static string buttonOk {
            get {
                return ResourceManager.GetString("buttonOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Send Review" .
        /// </summary>
        internal static string buttonSendReview {
            get {
                return ResourceManager.GetString("buttonSendReview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Rate Smart Browser" .
        /// </summary>
        internal static string FormRate {
            get {
                return ResourceManager.GetString("FormRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Thank You A Lot!" .
        /// </summary>
        internal static string FormThankYou {
            get {
                return ResourceManager.GetString("FormThankYou", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Email:" .
        /// </summary>
        internal static string labelEmail {
            get {
                return ResourceManager.GetString("labelEmail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "First Name:" .
        /// </summary>
        internal static string labelFirstName {
            get {
                return ResourceManager.GetString("labelFirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Last Name:" .
        /// </summary>
        internal static string labelLastName {
            get {
                return ResourceManager.GetString("labelLastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Your Opinion:" .
        /// </summary>
        internal static string labelOpinion {
            get {
                return ResourceManager.GetString("labelOpinion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Rate:" .
        /// </summary>
        internal static string labelRate {
            get {
                return ResourceManager.GetString("labelRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Sent from Smart Browser 'Rate App' form" .
        /// </summary>
        internal static string linkLabelMessage {
            get {
                return ResourceManager.GetString("linkLabelMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Thank you! Your email was sent."
        ///   .
        /// </summary>
        internal static string message003 {
            get {
                return ResourceManager.GetString("message003", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Please rate app before sending a review!" .
        /// </summary>
        internal static string messagePleaseRate {
            get {
                return ResourceManager.GetString("messagePleaseRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "Probably I wil delete it, it is bad app ..." .
        /// </summary>
        internal static string toolTipBad {
            get {
                return ResourceManager.GetString("toolTipBad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "I think it is very good app!" .
        /// </summary>
        internal static string toolTipGood {
            get {
                return ResourceManager.GetString("toolTipGood", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "I definitely cannot imagine my work without this app!!!" .
        /// </summary>
        internal static string toolTipGreat {
            get {
                return ResourceManager.GetString("toolTipGreat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "I can't use this application..." .
        /// </summary>
        internal static string toolTipPoor {
            get {
                return ResourceManager.GetString("toolTipPoor", resourceCulture);
            }
        }
        
        /// <summary>
        ///   "It is okey, not much bad, but not so good..." .
        /// </summary>
        internal static string toolTipRegular {
            get {
                return ResourceManager.GetString("toolTipRegular", resourceCulture);
            }
        }
    }
}
