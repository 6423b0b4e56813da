/*
 * Maps "surface foreground" and "cut foreground" pattern getters and setters onto Revit's
 * OverrideGraphicSettings members, with surface values going to the projection fill color and fill
 * pattern. Each setter changes the passed settings object in place and returns that same instance,
 * so several setters can be chained on one object. The class keeps no state of its own.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;
using System.Reflection;

using PvLogiciels.DotNetProtector;

namespace SybeZa.RevitTool {
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class OverrideGraphicSettingsTool {
        [SkipObfus]
        public static Color GetSurfaceForegroundPatternColor(OverrideGraphicSettings overrideGraphicSettings) {
            // The surface foreground color is read from the projection fill color, the same value
            // that SetSurfaceForegroundPatternColor writes.
            return overrideGraphicSettings.ProjectionFillColor;
        }

        [SkipObfus]
        public static OverrideGraphicSettings SetSurfaceForegroundPatternColor(OverrideGraphicSettings overrideGraphicSettings, Color color) {
            overrideGraphicSettings.SetProjectionFillColor(color);
            // Returns the caller's instance rather than a new settings object, so the argument
            // itself now carries the change.
            return overrideGraphicSettings;
        }

        [SkipObfus]
        public static ElementId GetSurfaceForegroundPatternId(OverrideGraphicSettings overrideGraphicSettings) {
            // Returns the projection fill pattern id as stored; the id is not checked here.
            return overrideGraphicSettings.ProjectionFillPatternId;
        }

        [SkipObfus]
        public static OverrideGraphicSettings SetSurfaceForegroundPatternId(OverrideGraphicSettings overrideGraphicSettings, ElementId fillPatternId) {
            overrideGraphicSettings.SetProjectionFillPatternId(fillPatternId);
            return overrideGraphicSettings;
        }

        [SkipObfus]
        public static OverrideGraphicSettings SetCutForegroundPatternColor(OverrideGraphicSettings overrideGraphicSettings, Color color) {
            // Cut values use Revit's cut foreground setters directly, while surface values go
            // through the projection fill setters.
            overrideGraphicSettings.SetCutForegroundPatternColor(color);
            return overrideGraphicSettings;
        }

        [SkipObfus]
        public static OverrideGraphicSettings SetCutForegroundPatternId(OverrideGraphicSettings overrideGraphicSettings, ElementId fillPatternId) {
            overrideGraphicSettings.SetCutForegroundPatternId(fillPatternId);
            return overrideGraphicSettings;
        }
    }
}
