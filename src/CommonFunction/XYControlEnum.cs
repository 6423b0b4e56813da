namespace SybeZa.CommonFunction
{
    /// <summary>
    /// The control kinds of the XML UI files, by element name.
    /// </summary>
    public enum XYControlEnum
    {
        XYGroupBox,
        XYTextBox,
        XYCheckBox,
        XYImage,
        XYRadioButtonGroup,
        XYListBox
    }
}
