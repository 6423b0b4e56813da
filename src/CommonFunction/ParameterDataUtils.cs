namespace SybeZa.CommonFunction
{
    /// <summary>
    /// A parameter known by its name.
    /// </summary>
    public class ParameterData
    {
        private readonly string _name;

        public ParameterData(string name)
        {
            _name = name;
        }

        public string GetParameterName()
        {
            return _name;
        }
    }

    public static class ParameterDataUtils
    {
        /// <summary>
        /// The parameter of that name, or null for an empty name.
        /// </summary>
        public static ParameterData GetParameterName(string name)
        {
            return string.IsNullOrEmpty(name) ? null : new ParameterData(name);
        }
    }

    public static class DataValue
    {
        /// <summary>
        /// Name of the parameter holding the Uniformat code: the host's name of UNIFORMAT_CODE.
        /// </summary>
        public const string Uniformat_Code_Name = "Assembly Code";
    }
}
