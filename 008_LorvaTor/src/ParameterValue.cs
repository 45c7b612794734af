namespace LorvaTor
{
    /// <summary>
    /// A value of a report parameter with its label, as a definition's ValidValues list them and
    /// as a report is run with them. Not the ReportService proxy's type of the same name: code in
    /// namespace LorvaTor reaches that one as ReportService.ParameterValue.
    /// </summary>
    public class ParameterValue
    {
        public string Name = "";
        public string Value = "";
        public string Label = "";
    }
}
