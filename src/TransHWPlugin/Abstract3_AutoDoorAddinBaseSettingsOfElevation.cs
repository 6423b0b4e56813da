namespace TransHWPlugin
{
    /// <summary>
    /// Search settings of the elevation tools.
    /// </summary>
    public abstract class Abstract3_AutoDoorAddinBaseSettingsOfElevation
    {
        /// <summary>
        /// How far (feet) a neighbour search reaches beyond an element's box: 1 mm, so touching elements are found.
        /// </summary>
        public static double nrc = 1 / Config.ft2mm;
    }
}
