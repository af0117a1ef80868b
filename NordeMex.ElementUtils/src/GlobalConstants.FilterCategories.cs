using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// Represents the BuiltInCategories only for better performance - not to make another instance in every iteration
    /// </summary>
    public class GlobalConstantsCategories
    {
        public GlobalConstantsCategories()
        {
        }

        /// <summary>
        /// Integer ids of built-in categories, compared against Category.Id.IntegerValue.
        /// </summary>
        public static int GenericModel = (int)BuiltInCategory.OST_GenericModel;

        public static int Lines = (int)BuiltInCategory.OST_Lines;

        public static int PipeCurves = (int)BuiltInCategory.OST_PipeCurves;

        public static int PipeFitting = (int)BuiltInCategory.OST_PipeFitting;

        public static int Sprinklers = (int)BuiltInCategory.OST_Sprinklers;

        public static int StructuralFraming = (int)BuiltInCategory.OST_StructuralFraming;
    }
}
