using System.Reflection;
using Autodesk.Revit.UI;
using FenveRex.NetworkLicense.Commands;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// The add-in's start: Revit creates it from FenveRex.Extentions.addin and calls OnStartup, which
    /// puts a ribbon panel with one push button per command on the Add-Ins tab.
    /// </summary>
    public class ExtentionsApplication : IExternalApplication
    {
        public const string PanelName = "FenveRex Extentions";

        public Result OnStartup(UIControlledApplication application)
        {
            RibbonPanel panel = application.CreateRibbonPanel(PanelName);
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            // The add-in's files are found next to its assembly (the element browser reads this setting).
            Properties.Settings.Default.applicationFileLocation = assemblyPath;

            AddButton(panel, assemblyPath, "Rate", "Rate", typeof(RateCommand), "Rate the add-in and send a review.");

            // The log window and the extensible-storage admin.
            AddButton(panel, assemblyPath, "LogWindow", "Log", typeof(LogWindowCommand), "Write the picked elements to the log and show it; selecting rows selects their elements.");
            AddButton(panel, assemblyPath, "SchemaManager", "Schemas", typeof(SchemaManagerCommand), "List the extensible-storage schemas and erase the selected ones.");

            // The element browser and the orientation settings window (WPF).
            AddButton(panel, assemblyPath, "OrientationSettings", "Orientation", typeof(OrientationSettingsCommand), "Set how the orientation commands write compass directions and angles.");
            AddButton(panel, assemblyPath, "ModifyElements", "Modify elements", typeof(ModifyElementsCommand), "Browse and edit the parameters of the selected elements (or of picked categories) in a grouped grid.");
            AddButton(panel, assemblyPath, "ModifyElementsModeless", "Modify (modeless)", typeof(ModifyElementsModelessCommand), "The element browser kept open beside the model; its changes run on the host's Idling.");

            // The update check, cost norms and the smaller tools: face-based families, openings, walls, thermal mass, centre of gravity.
            AddButton(panel, assemblyPath, "UpdateCheck", "Update check", typeof(UpdateCheckCommand), "Ask the software information service whether a newer build exists.");
            AddButton(panel, assemblyPath, "CostNorms", "Cost norms", typeof(CostNormsCommand), "Amount, work hours and price of each cost-norm job for the selected element.");
            AddButton(panel, assemblyPath, "WallBasedToFaceBased", "Face based", typeof(WallBasedToFaceBasedCommand), "Convert the selected wall-based families to face-based ones.");
            AddButton(panel, assemblyPath, "OpeningAreas", "Opening areas", typeof(OpeningAreasCommand), "Area of the analytical openings of each selected element.");
            AddButton(panel, assemblyPath, "ExplodeWall", "Explode wall", typeof(ExplodeWallCommand), "Replace each selected layered wall by one wall per layer.");
            AddButton(panel, assemblyPath, "ThermalMass", "Thermal mass", typeof(ThermalMassCommand), "Thermal mass of the exterior and interior faces of the selected elements' types.");
            AddButton(panel, assemblyPath, "SharedParameters", "Shared parameters", typeof(SharedParametersCommand), "Create and bind the thermal-mass shared parameters in the file and group of the settings.");
            AddButton(panel, assemblyPath, "WallProfile", "Wall profile", typeof(WallProfileCommand), "Profile of the exterior face of each selected wall.");
            AddButton(panel, assemblyPath, "GravityPoint", "Centre of gravity", typeof(GravityPointCommand), "Place a centre-of-gravity marker at each selected element's mass-weighted centroid and write its weight and mass.");

            // The element filter and the family type browser.
            AddButton(panel, assemblyPath, "ElementsFilter", "Filter elements", typeof(ElementsFilterCommand), "Filter the model's elements in a tree and select the checked ones.");
            AddButton(panel, assemblyPath, "FamilyTypeBrowser", "Family types", typeof(FamilyTypeBrowserCommand), "Browse, search, edit and place the family types of the document.");
            // The assembly and universal type browsers, the window assembly updater, the shared
            // parameter and filter dialogs, parameters from a spreadsheet and the parameter-definition library.
            AddButton(panel, assemblyPath, "AssemblyBrowser", "Window assemblies", typeof(AssemblyBrowserCommand), "Give the selected windows a type and an assembly chosen among the document's assemblies.");
            AddButton(panel, assemblyPath, "UniversalTypeBrowser", "All types", typeof(UniversalTypeBrowserCommand), "Browse the family types grouped by category, type mark and name; place the chosen one.");
            AddButton(panel, assemblyPath, "WindowUpdater", "Assembly updater", typeof(WindowUpdaterCommand), "Switch on or off the updater that gives a resized window or door an assembly type of its size.");
            AddButton(panel, assemblyPath, "AddSharedParameter", "Shared parameter", typeof(AddSharedParameterCommand), "Create a shared parameter for the categories of the selected elements.");
            AddButton(panel, assemblyPath, "ConfigureFilter", "Browser fields", typeof(ConfigureFilterCommand), "Choose the parameter fields and groups that the element browser shows.");
            AddButton(panel, assemblyPath, "ParametersFromSpreadsheet", "Parameters from Excel", typeof(ParametersFromSpreadsheetCommand), "Create the columns of a spreadsheet as parameters and write the chosen row to the selected elements.");
            AddButton(panel, assemblyPath, "ParameterLibrary", "Parameter library", typeof(ParameterLibraryCommand), "Check the parameters of the parameter-definition library and create the missing ones.");

            // Part 006's network licence commands live in its own assembly.
            string licensePath = typeof(CommandGetLicense).Assembly.Location;
            AddButton(panel, licensePath, "SetNetworkLicenceServer", "Licence server", typeof(CommandSetNetworkLicenceServer), "Set the address of the licence server.");
            AddButton(panel, licensePath, "CheckOutLicence", "Check out licence", typeof(CommandCheckOutLicence), "Check a licence out of the licence server.");
            AddButton(panel, licensePath, "LicenseFileLocation", "Licence location", typeof(CommandLicenseFileLocation), "Set the shared folder that holds the network licence file.");
            AddButton(panel, licensePath, "LicenseReleaseTime", "Release time", typeof(CommandLicenseReleaseTime), "Set the time without use after which the network licence is released.");
            AddButton(panel, licensePath, "GetLicense", "Get licence", typeof(CommandGetLicense), "Check the network licence out of the licence file.");
            AddButton(panel, licensePath, "ReleaseLicense", "Release licence", typeof(CommandReleaseLicense), "Release the network licence this machine holds.");
            AddButton(panel, licensePath, "CheckForFreeLicense", "Free licence?", typeof(CommandCheckForFreeLicense), "Tell whether the network licence is free.");

            // Quantities, tables, schedules, formulas and the wall join tools.
            AddButton(panel, assemblyPath, "LevelSectionRows", "Rows by level", typeof(LevelSectionRowsCommand), "Split the quantity rows of the picked elements by the levels they reach.");
            AddButton(panel, assemblyPath, "DrawTable", "Draw table", typeof(DrawTableCommand), "Draw the picked elements' data as a table of lines and texts in the active view.");
            AddButton(panel, assemblyPath, "CalculateValue", "Calculate value", typeof(CalculateValueCommand), "Set a number parameter of the picked elements from a formula of their parameters.");
            AddButton(panel, assemblyPath, "FormulaCalculator", "Formulas", typeof(FormulaCalculatorCommand), "Set the normatives of the picked elements and calculate their formulas.");
            AddButton(panel, assemblyPath, "AreaBoundaries", "Area boundaries", typeof(AreaBoundariesCommand), "Turn the picked lines into area boundary lines of the active area plan.");
            AddButton(panel, assemblyPath, "CreateSchedule", "Schedule", typeof(CreateScheduleCommand), "Create or update the schedule of the picked elements' category with their parameters.");
            AddButton(panel, assemblyPath, "CalculationStandard", "Calculation standard", typeof(CalculationStandardCommand), "Choose the project's calculation standard among the folders of the normatives library.");
            AddButton(panel, assemblyPath, "WallJoinSettings", "Wall joins settings", typeof(WallJoinSettingsCommand), "Set the gap and the shortening type of the wall join tools.");
            AddButton(panel, assemblyPath, "WallJoinShorten", "Shorten wall", typeof(WallJoinShortenCommand), "Shorten the picked walls at the picked end, the gap short of the walls joined there.");
            AddButton(panel, assemblyPath, "WallJoinLengthen", "Lengthen wall", typeof(WallJoinLengthenCommand), "Lengthen the picked walls at the picked end through the walls joined there.");
            AddButton(panel, assemblyPath, "WallJoinReverse", "Reverse wall join", typeof(WallJoinReverseCommand), "Turn the picked walls' shortened end into a lengthened one and back.");
            AddButton(panel, assemblyPath, "WallJoinGap", "Change wall gap", typeof(WallJoinGapCommand), "Set the gap of the picked walls' shortened ends to the configured gap.");

            // The BID data form.
            AddButton(panel, assemblyPath, "BidData", "BID data", typeof(BidDataCommand), "The selected elements (or those of picked categories) grouped in a tree and listed in a grid; cell edits and menu commands change them.");
            AddButton(panel, assemblyPath, "BidDataModeless", "BID data (modeless)", typeof(BidDataModelessCommand), "The BID data form kept open beside the model; its changes run on the host's Idling.");

            // IFC elements to native, MEP system walks, balancing and sprinkler ranges.
            AddButton(panel, assemblyPath, "IfcToNative", "IFC to native", typeof(IfcToNativeCommand), "Turn imported IFC ducts and pipes into native ducts and pipes of the same size and axis.");
            AddButton(panel, assemblyPath, "SystemWalk", "System walk", typeof(SystemWalkCommand), "Show the supply line tree of the picked element's system with the pressure drops.");
            AddButton(panel, assemblyPath, "SystemBalance", "System balance", typeof(SystemBalanceCommand), "Balance the supply and return systems from the two picked elements and write the balancing drops.");
            AddButton(panel, assemblyPath, "SprinklerRange", "Sprinkler range", typeof(SprinklerRangeCommand), "Analyse the sprinkler range of the picked range pipe from the picked point.");
            // The older browsers, the quantity analysis, the category picker and the type mapping.
            AddButton(panel, assemblyPath, "AnalyseQuantities", "Analyse quantities", typeof(AnalyseQuantitiesCommand), "Group the selected elements by chosen parameters and sum their quantities.");
            AddButton(panel, assemblyPath, "SelectCategories", "Select by category", typeof(SelectCategoriesCommand), "Pick categories; their elements in the model become the selection.");
            AddButton(panel, assemblyPath, "ElementTypeMapping", "Type mapping", typeof(ElementTypeMappingCommand), "Map each selected element to a family type; the mapping is kept in the model.");
            AddButton(panel, assemblyPath, "UValueBrowser", "U-values", typeof(UValueBrowserCommand), "Browse the wall, ceiling and floor types of the picked categories; types placed in the model are tinted.");
            AddButton(panel, assemblyPath, "CompactBrowser", "Compact browser", typeof(CompactBrowserCommand), "The older element browser on the selected elements; its size and place are kept.");
            // Sort marks, room data and chart formulas.
            AddButton(panel, assemblyPath, "SortMark", "Sort marks", typeof(SortMarkCommand), "Sort the selected elements by the chosen parameters (or a saved preset) and renumber their marks.");
            AddButton(panel, assemblyPath, "RoomData", "Room data", typeof(RoomDataCommand), "Show the wall finishing data of the selected rooms: each boundary segment's wall, finish, height and gross and net area, then floor and ceiling.");
            AddButton(panel, assemblyPath, "RoomDataSettings", "Room data settings", typeof(RoomDataSettingsCommand), "Choose the room and wall segment properties that the room data shows.");
            AddButton(panel, assemblyPath, "ChartFormulas", "Chart formulas", typeof(ChartFormulasCommand), "In a family document, read a pressure-drop chart from its image and write the a, b and pressure drop formulas to every type.");
            // Window openings in structural walls from a linked model.
            AddButton(panel, assemblyPath, "WindowOpenings", "Window openings", typeof(WindowOpeningsCommand), "Compare the wall openings with the windows and doors of the linked models and open the openings browser to insert, update, agree with or undo them.");

            // Virtual grid and hidden groups, insertion by rule.
            AddButton(panel, assemblyPath, "HiddenGroupInsert", "Virtual grid", typeof(HiddenGroupInsertCommand), "Place a family type on a grid over the picked room, along the picked wall, as a hidden group.");
            AddButton(panel, assemblyPath, "HiddenGroupOnWall", "Virtual grid on wall", typeof(HiddenGroupOnWallCommand), "Place a family type in a row along the picked wall as a hidden group.");
            AddButton(panel, assemblyPath, "HiddenGroupManage", "Manage virtual grid", typeof(HiddenGroupManageCommand), "Change the grid of the selected hidden group and update the group.");
            AddButton(panel, assemblyPath, "HiddenGroupUpdateAll", "Update virtual grids", typeof(HiddenGroupUpdateAllCommand), "Bring every hidden group to its grid.");
            AddButton(panel, assemblyPath, "HiddenGroupSelectSame", "Select same group", typeof(HiddenGroupSelectSameCommand), "Select the members of the selected element's hidden group in its room.");
            AddButton(panel, assemblyPath, "LoadUnloadedFamilies", "Load grid families", typeof(LoadUnloadedFamiliesCommand), "Load the planning origin family from the component library where it is missing.");
            AddButton(panel, assemblyPath, "DiffusersOnGrid", "Diffusers on grid", typeof(DiffusersOnGridCommand), "Place a diffuser type on the points of the picked virtual grid, bound to it.");
            AddButton(panel, assemblyPath, "SprinklersOnGrid", "Sprinklers on grid", typeof(SprinklersOnGridCommand), "Place a sprinkler type on the points of the picked virtual grid, bound to it.");
            AddButton(panel, assemblyPath, "InsertByRule", "Insert by rule", typeof(InsertByRuleCommand), "Insert family types by their rules at the selected elements (radiators under windows).");

            // Replace type, room calculations, interference check and radiator sizing.
            AddButton(panel, assemblyPath, "ReplaceType", "Replace type", typeof(ReplaceTypeCommand), "Replace the type of the selected family instances by the type chosen in the category browser.");
            AddButton(panel, assemblyPath, "AreasSettings", "Areas settings", typeof(AreasSettingsCommand), "Set which doors and windows count, how, and which room parameters take the opening areas and floor elevations.");
            AddButton(panel, assemblyPath, "RoomOpeningAreas", "Room opening areas", typeof(RoomOpeningAreasCommand), "Write the area of each room's doors and windows into the room.");
            AddButton(panel, assemblyPath, "FloorElevations", "Floor elevations", typeof(FloorElevationsCommand), "Write each room's floor elevation and rough floor elevation into the room.");
            AddButton(panel, assemblyPath, "InterferenceCheck", "Interference check", typeof(InterferenceCheckCommand), "Find what the selected family instances meet in their rooms, drop repeated pairs and show the clashes.");
            AddButton(panel, assemblyPath, "RadiatorSizing", "Radiator sizing", typeof(RadiatorSizingCommand), "Give each radiator the weakest type of its family that covers its share of the room's heating load.");
            // Cut openings from a clash report, structural openings, smart hangers.
            AddButton(panel, assemblyPath, "CutOpenings", "Cut openings", typeof(CutOpeningsCommand), "Insert or update the openings of the element pairs of the chosen clash report and keep the pairs in the model.");
            AddButton(panel, assemblyPath, "StructuralCutOpenings", "Structural openings", typeof(StructuralCutOpeningsCommand), "Insert or update openings of the chosen type for the windows and doors (also of links) that stand in walls; keep the pairs.");
            AddButton(panel, assemblyPath, "SmartHangersPick", "Hangers to wall", typeof(SmartHangersPickCommand), "Pick hangers (or their pipe) and a wall: turn their connection to the wall and write the distance to it.");
            AddButton(panel, assemblyPath, "SmartHangersBatch", "Hangers (batch)", typeof(SmartHangersBatchCommand), "Turn the selected hangers' connection to the picked wall and write the distance to it.");
            AddButton(panel, assemblyPath, "SmartHangersDeck", "Hangers to deck", typeof(SmartHangersDeckCommand), "Attach the selected hangers vertically to the deck of the chosen categories: distance to deck and deck slope.");
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        private static void AddButton(RibbonPanel panel, string assemblyPath, string name, string text, System.Type command, string toolTip)
        {
            var data = new PushButtonData(name, text, assemblyPath, command.FullName);
            data.ToolTip = toolTip;
            panel.AddItem(data);
        }
    }
}
