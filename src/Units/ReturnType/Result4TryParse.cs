namespace SybeZa.Units.ReturnType
{
    /// <summary>
    /// Outcome of parsing a text: whether it parsed, and the value.
    /// </summary>
    public class Result4TryParse
    {
        public Result4TryParse(bool ok, double value)
        {
            IsOk = ok;
            Value = value;
        }

        public bool IsOk { get; }

        public double Value { get; }
    }
}
